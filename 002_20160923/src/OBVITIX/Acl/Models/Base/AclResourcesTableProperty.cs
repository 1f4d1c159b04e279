using System;
using System.Collections.Generic;
using OBVITIX.FieldProperties;
using OBVITIX.Database;
using OBVITIX.Models;

namespace OBVITIX.Acl.Models.Base
{
    /// <summary>
    /// Column metadata for acl_resources. EntityName names the table, and ModifiedAtField and
    /// CreatedAtField name the timestamp columns.
    /// </summary>
    [Serializable]
    public class AclResourcesTableProperty : EntityProperty
    {
		public FieldProperty id;		// int(4)
		public FieldProperty name;		// varchar(255)
		public FieldProperty leftSide;		// int(4)
		public FieldProperty rightSide;		// int(4)
		public FieldProperty description;		// varchar(255)
		public FieldProperty deleted;		// int(4)
		public FieldProperty createdAt;		// datetime(8)
		public FieldProperty modifiedAt;		// datetime(8)

		/// <summary>
		/// Arguments to FieldProperty.NewInstance are, in order: data type, table, column,
		/// bracketed column, data size, length, numeric scale, nullable, default value and primary
		/// key flag.
		/// </summary>
		public AclResourcesTableProperty()
		{
			EntityName		= "acl_resources";
			ModifiedAtField	= "modified_at";
			CreatedAtField	= "created_at";

			// Init field info.

			id = FieldProperty.NewInstance(
					/* DataTypeName	 */"int",
					/* TableName     */"acl_resources",
					/* Name          */"id",
					/* EscapedName   */"[id]",
					/* DataSize      */4,
					/* Length        */10,
					/* NumericScale  */0,
					/* Nullable      */false,
					/* DefaultValue  */0,
					/* IsPrimaryKey  */true 
				);

			name = FieldProperty.NewInstance(
					/* DataTypeName	 */"varchar",
					/* TableName     */"acl_resources",
					/* Name          */"name",
					/* EscapedName   */"[name]",
					/* DataSize      */255,
					/* Length        */255,
					/* NumericScale  */0,
					/* Nullable      */true,
					/* DefaultValue  */"",
					/* IsPrimaryKey  */false 
				);

			// left_side and right_side are nullable with no default.
			leftSide = FieldProperty.NewInstance(
					/* DataTypeName	 */"int",
					/* TableName     */"acl_resources",
					/* Name          */"left_side",
					/* EscapedName   */"[left_side]",
					/* DataSize      */4,
					/* Length        */10,
					/* NumericScale  */0,
					/* Nullable      */true,
					/* DefaultValue  */null,
					/* IsPrimaryKey  */false 
				);

			rightSide = FieldProperty.NewInstance(
					/* DataTypeName	 */"int",
					/* TableName     */"acl_resources",
					/* Name          */"right_side",
					/* EscapedName   */"[right_side]",
					/* DataSize      */4,
					/* Length        */10,
					/* NumericScale  */0,
					/* Nullable      */true,
					/* DefaultValue  */null,
					/* IsPrimaryKey  */false 
				);

			description = FieldProperty.NewInstance(
					/* DataTypeName	 */"varchar",
					/* TableName     */"acl_resources",
					/* Name          */"description",
					/* EscapedName   */"[description]",
					/* DataSize      */255,
					/* Length        */255,
					/* NumericScale  */0,
					/* Nullable      */true,
					/* DefaultValue  */"",
					/* IsPrimaryKey  */false 
				);

			// deleted is not nullable and defaults to 0.
			deleted = FieldProperty.NewInstance(
					/* DataTypeName	 */"int",
					/* TableName     */"acl_resources",
					/* Name          */"deleted",
					/* EscapedName   */"[deleted]",
					/* DataSize      */4,
					/* Length        */10,
					/* NumericScale  */0,
					/* Nullable      */false,
					/* DefaultValue  */0,
					/* IsPrimaryKey  */false 
				);

			createdAt = FieldProperty.NewInstance(
					/* DataTypeName	 */"datetime",
					/* TableName     */"acl_resources",
					/* Name          */"created_at",
					/* EscapedName   */"[created_at]",
					/* DataSize      */16,
					/* Length        */23,
					/* NumericScale  */3,
					/* Nullable      */true,
					/* DefaultValue  */null,
					/* IsPrimaryKey  */false 
				);

			modifiedAt = FieldProperty.NewInstance(
					/* DataTypeName	 */"datetime",
					/* TableName     */"acl_resources",
					/* Name          */"modified_at",
					/* EscapedName   */"[modified_at]",
					/* DataSize      */16,
					/* Length        */23,
					/* NumericScale  */3,
					/* Nullable      */true,
					/* DefaultValue  */null,
					/* IsPrimaryKey  */false 
				);

 			// END OF SETUP.
		}

		/// <summary>
		/// Yields every column in table order; callers see the columns in this order.
		/// </summary>
		public override IEnumerable<FieldProperty> Fields()
		{
			yield return id;
			yield return name;
			yield return leftSide;
			yield return rightSide;
			yield return description;
			yield return deleted;
			yield return createdAt;
			yield return modifiedAt;
		}

		/// <summary>
		/// id is the only key.
		/// </summary>
		public override IEnumerable<FieldProperty> PrimaryKeys()
		{
			yield return id;
		}

    }
}
