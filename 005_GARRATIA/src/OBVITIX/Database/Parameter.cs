/*
 * Describes one database command parameter: name, DbType, length, precision, scale, value and
 * direction, each exposed through a read-write property. The class is marked serializable and
 * names its enum types for XML serialization, and its parameterless constructor leaves every field
 * at its default. The other constructors set direction to Input and zero length, precision and
 * scale unless those are passed in. The FieldProperty overloads take type and sizes from the
 * field, and the copy constructor duplicates another parameter field by field.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Xml.Serialization;
using OBVITIX.FieldProperties;

namespace OBVITIX.Database {
	[Serializable()]
	[XmlInclude(typeof(ParameterDirection)), XmlInclude(typeof(DbType)), XmlInclude(typeof(CommandType))]
	public class Parameter {
		protected string parameterName;
		protected DbType parameterType;
		protected int length;
		protected int precision;
		protected int scale;
		protected object parameterValue;
		protected ParameterDirection parameterDirection;

		public string ParameterName {
			get {
				return this.parameterName;
			}
			set {
				this.parameterName = value;
			}
		}

		[XmlElement(Type = typeof(DbType))] 
		public DbType ParameterType {
			get {
				return this.parameterType;
			}
			set {
				this.parameterType = value;
			}
		}

		public Int32 Length {
			get {
				return this.length;
			}
			set {
				this.length = value;
			}
		}

		public int Precision {
			get {
				return this.precision;
			}
			set {
				precision = value;
			}
		}

		public int Scale {
			get {
				return scale;
			}
			set {
				scale = value;
			}
		}

		public object ParameterValue {
			get {
				return this.parameterValue;
			}
			set {
				this.parameterValue = value;
			}
		}

		[XmlElement(Type = typeof(ParameterDirection))] 
		public ParameterDirection ParameterDirection {
			get {
				return this.parameterDirection;
			}
			set {
				this.parameterDirection = value;
			}
		}

		/// <summary>
		/// XmlSerializer requires a public parameterless constructor; unlike the other
		/// constructors, this one does not set the direction.
		/// </summary>
		public Parameter() : base() { 
		}

		/// <summary>
		/// Only the name is given, so the type keeps the default DbType value and the value stays
		/// null.
		/// </summary>
		public Parameter(string name) {
			parameterName = name;
			length = 0;
			precision = 0;
			scale = 0;
			parameterValue = null;
			parameterDirection = ParameterDirection.Input;
		}

		/// <summary>
		///		Create a new Parameter
		/// </summary>
		/// <param name="name">name of the parameter</param>
		/// <param name="paramType">data type of the parameter</param>
		public Parameter(string name, DbType paramType) {
            parameterName = name;
			parameterType = paramType;
            length = 0;
			precision = 0;
			scale = 0;
			parameterValue = null;
			parameterDirection = ParameterDirection.Input;
		}

		public Parameter(string name, DbType paramType, object value) {
			parameterName = name;
			parameterType = paramType;
			length = 0;
			precision = 0;
			scale = 0;
			parameterValue = value;
			parameterDirection = ParameterDirection.Input;
		}

		/// <summary>
		/// No DbType is given, so parameterType keeps its default enum value while the value is
		/// stored.
		/// </summary>
		public Parameter(string name, object value) {
			parameterName = name;
			length = 0;
			precision = 0;
			scale = 0;
			parameterValue = value;
			parameterDirection = ParameterDirection.Input;
		}

		/// <summary>
		/// len feeds Length only, for example 50 for a string column; precision and scale stay 0.
		/// </summary>
		public Parameter(string name, DbType paramType, object value, int len) {
			this.parameterName = name;
			this.parameterType = paramType;
            this.length = len;
			this.precision = 0;
			this.scale = 0;
			this.parameterValue = value;
			parameterDirection = ParameterDirection.Input;
		}

		/// <summary>
		/// For decimals, precision 10 and scale 2 allow values up to 99999999.99; length stays 0.
		/// </summary>
		public Parameter(string name, DbType paramType, object value, int precision, int scale) {
			this.parameterName = name;
			this.parameterType = paramType;
            this.length = 0;
			this.precision = precision;
			this.scale = scale;
			this.parameterValue = value;
			parameterDirection = ParameterDirection.Input;
		}

		public Parameter(FieldProperty property) {
			// The name is derived as "@" plus the field name, so FieldName "price" gives "@price",
			// matching placeholders written the same way.
			parameterName = "@" + property.FieldName;
			parameterType = property.SqlType();
			length = property.Length;
			precision = property.Precision;
			scale = property.Scale;
			parameterValue = null;
			parameterDirection = ParameterDirection.Input;
		}

		public Parameter(FieldProperty property, object value) {
			parameterName = "@" + property.FieldName;
			parameterType = property.SqlType();
			length = property.Length;
			precision = property.Precision;
			scale = property.Scale;
			parameterValue = value;
			parameterDirection = ParameterDirection.Input;
		}

		/// <summary>
		/// Takes the type and sizes from the property but uses the given name instead of "@" plus
		/// the field name.
		/// </summary>
		public Parameter(string name, FieldProperty property, object value) {
			parameterName = name;
			parameterType = property.SqlType();
			length = property.Length;
			precision = property.Precision;
			scale = property.Scale;
			parameterValue = value;
			parameterDirection = ParameterDirection.Input;
		}

		public Parameter(Parameter p) {
			parameterName = p.ParameterName;
			parameterType = p.ParameterType;
			length = p.Length;
			precision = p.Precision;
			scale = p.Scale;
			// The value reference is copied rather than the object, so a mutable value is shared
			// between both parameters.
			parameterValue = p.ParameterValue;
			parameterDirection = p.ParameterDirection;
		}
	}
}
