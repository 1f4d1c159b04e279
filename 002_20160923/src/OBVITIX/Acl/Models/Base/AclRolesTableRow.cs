/*
 * Holds one ACL role row and moves its columns between this object and database results. Each
 * column can be reached three ways: typed properties, SetValue and GetValue keyed by snake_case
 * column name, and Map overloads reading a DataRow, an alias-prefixed DataRow, or a positional
 * IDataReader. Every Map overload clears IsNew. CopyFrom copies the columns along with the IsNew,
 * IsModified and IsDeleted flags.
 */
using System.Data;
using System;
using OBVITIX.Util;
using OBVITIX.Models;
using System.Xml.Serialization;

namespace OBVITIX.Acl.Models.Base
{
	/**
	//ACL roles
	 */	
	[Serializable]
	public class AclRolesTableRow : Entity, ICloneable 
	{
		protected int _id;
		protected string _name;
		/// <summary>
		/// The nested-set bounds are nullable and stay null until a row or caller sets them. The
		/// tree tests in AclRolesEntity read them.
		/// </summary>
		protected int? _leftSide;
		protected int? _rightSide;
		protected string _description;
		protected int _deleted;
		/// <summary>
		/// The timestamps are typed as object and filled through DateUtil.DateValue when mapped or
		/// set by name.
		/// </summary>
		protected object _createdAt;
		protected object _modifiedAt;

		public int id
		{
			get { return _id; }
			set { _id = (value); }
		}
		public string name
		{
			get { return _name; }
			set { _name = (value); }
		}
		public int? leftSide
		{
			get { return _leftSide; }
			set { _leftSide = (value); }
		}
		public int? rightSide
		{
			get { return _rightSide; }
			set { _rightSide = (value); }
		}
		public string description
		{
			get { return _description; }
			set { _description = (value); }
		}
		public int deleted
		{
			get { return _deleted; }
			set { _deleted = (value); }
		}
		public object createdAt
		{
			get { return _createdAt; }
			set { _createdAt = (value); }
		}
		public object modifiedAt
		{
			get { return _modifiedAt; }
			set { _modifiedAt = (value); }
		}

		///<summary>
		///初始化对象
		///</summary>
		public AclRolesTableRow()
		{
			// Starts with zero ints, empty strings and null bounds and timestamps.
			_id = 0;
			_name = "";
			_leftSide = null;
			_rightSide = null;
			_description = "";
			_deleted = 0;
			_createdAt = null;
			_modifiedAt = null;
		}
		
		///<summary>
		///SetValue
		///</summary>
	    public override void SetValue(string name, object value)
		{
			// Keys are column names such as left_side, not property names. An unrecognised name
			// changes nothing and raises no error.
			if(name == "id")
			{
				_id = NumberUtil.Value<int>(value);				
			}
			else if(name == "name")
			{
				_name = StringUtil.StringValue(value);				
			}
			else if(name == "left_side")
			{
				_leftSide = NumberUtil.Value<int?>(value);				
			}
			else if(name == "right_side")
			{
				_rightSide = NumberUtil.Value<int?>(value);				
			}
			else if(name == "description")
			{
				_description = StringUtil.StringValue(value);				
			}
			else if(name == "deleted")
			{
				_deleted = NumberUtil.Value<int>(value);				
			}
			else if(name == "created_at")
			{
				_createdAt = DateUtil.DateValue(value);				
			}
			else if(name == "modified_at")
			{
				_modifiedAt = DateUtil.DateValue(value);				
			}
		}

		///<summary>
		///按照属性名称获取属性值
		///</summary>
		public override object GetValue(string name)
		{
			// An unknown name returns null, which looks the same as a known column holding null,
			// such as an unset left_side.
			if(name == "id")
				return _id;
			if(name == "name")
				return _name;
			if(name == "left_side")
				return _leftSide;
			if(name == "right_side")
				return _rightSide;
			if(name == "description")
				return _description;
			if(name == "deleted")
				return _deleted;
			if(name == "created_at")
				return _createdAt;
			if(name == "modified_at")
				return _modifiedAt;
	 
	        
			return null;
		}
		
		///<summary>
		///Clone a object
		///</summary>
		public virtual object Clone()
		{
			// Always builds this base type. AclRolesEntity overrides Clone so that a copy keeps
			// its derived type.
			AclRolesTableRow ret = new AclRolesTableRow();
			ret.CopyFrom(this);
			return ret;
		}

		///<summary>
		///Copy from source
		///</summary>
		public virtual void CopyFrom(AclRolesTableRow source)
		{
			id = source.id;
			name = source.name;
			leftSide = source.leftSide;
			rightSide = source.rightSide;
			description = source.description;
			deleted = source.deleted;
			createdAt = source.createdAt;
			modifiedAt = source.modifiedAt;

			// The persistence flags are copied too, so a copy is treated the same way as its
			// source when saved.
			IsNew = source.IsNew;
			IsModified = source.IsModified;
			IsDeleted = source.IsDeleted;
		}

		///<summary>
		///从DataRow映射数据
		///<summary>
		public override void Map(DataRow row)
		{
			// Only columns present in the row are read and the rest keep their values, so a
			// partial select updates just what it fetched.
			DataColumnCollection columns = row.Table.Columns;			
			if(columns.Contains("id"))
			{
				_id = NumberUtil.Value<int>(row["id"]);
			}			
			if(columns.Contains("name"))
			{
				_name = StringUtil.StringValue(row["name"]);
			}			
			if(columns.Contains("left_side"))
			{
				_leftSide = NumberUtil.Value<int?>(row["left_side"]);
			}			
			if(columns.Contains("right_side"))
			{
				_rightSide = NumberUtil.Value<int?>(row["right_side"]);
			}			
			if(columns.Contains("description"))
			{
				_description = StringUtil.StringValue(row["description"]);
			}			
			if(columns.Contains("deleted"))
			{
				_deleted = NumberUtil.Value<int>(row["deleted"]);
			}			
			if(columns.Contains("created_at"))
			{
				_createdAt = DateUtil.DateValue(row["created_at"]);				
			}			
			if(columns.Contains("modified_at"))
			{
				_modifiedAt = DateUtil.DateValue(row["modified_at"]);				
			}			
			// A mapped object came from stored data, so it is no longer treated as new.
			IsNew = false;
		}

		

		///<summary>
		///从DataRow映射数据
		///<summary>
		public override void Map(DataRow row, string alias)
		{
			DataColumnCollection columns = row.Table.Columns;			

			// Columns are looked up as alias + "__" + column, so alias "r" reads r__id, r__name
			// and so on, which lets several entities be mapped from one joined row.
			if(columns.Contains(alias + "__id"))
			{
				_id = NumberUtil.Value<int>(row[alias + "__id"]);
			}			

			if(columns.Contains(alias + "__name"))
			{
				_name = StringUtil.StringValue(row[alias + "__name"]);
			}			

			if(columns.Contains(alias + "__left_side"))
			{
				_leftSide = NumberUtil.Value<int?>(row[alias + "__left_side"]);
			}			

			if(columns.Contains(alias + "__right_side"))
			{
				_rightSide = NumberUtil.Value<int?>(row[alias + "__right_side"]);
			}			

			if(columns.Contains(alias + "__description"))
			{
				_description = StringUtil.StringValue(row[alias + "__description"]);
			}			

			if(columns.Contains(alias + "__deleted"))
			{
				_deleted = NumberUtil.Value<int>(row[alias + "__deleted"]);
			}			

			if(columns.Contains(alias + "__created_at"))
			{
				_createdAt = DateUtil.DateValue(row[alias + "__created_at"]);				
			}			

			if(columns.Contains(alias + "__modified_at"))
			{
				_modifiedAt = DateUtil.DateValue(row[alias + "__modified_at"]);				
			}			

			IsNew = false;
		}
		
		///<summary>
		///从db.read()映射数据
		///</summary>
		public override void Map(IDataReader reader)
		{
			// Reads by position with no column checks. The reader must return id, name, left_side,
			// right_side, description, deleted, created_at, modified_at in that order.
			_id = NumberUtil.Value<int>(reader[0]);
            		_name = StringUtil.StringValue(reader[1]);
            		_leftSide = NumberUtil.Value<int?>(reader[2]);
            		_rightSide = NumberUtil.Value<int?>(reader[3]);
            		_description = StringUtil.StringValue(reader[4]);
            		_deleted = NumberUtil.Value<int>(reader[5]);
            		_createdAt = DateUtil.DateValue(reader[6]);
            		_modifiedAt = DateUtil.DateValue(reader[7]);

			IsNew = false;
		}
	}
}
