/*
 * Covers the field metadata layer: FieldProperty factories keyed by SQL type name, .NET type or
 * schema-table row, with their length, range, nullability and default rules. It also covers Entity
 * mapping from DataRow and IDataReader, and cloning of DefaultEntityProperty and Enumerations,
 * including whether copies stay independent. TreeNode tests check path building, lookup by path,
 * and ancestry. Row is a dictionary-backed Entity used as the mapping target.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using OBVITIX.FieldProperties;
using OBVITIX.Models;
using Xunit;

namespace Tests.Core
{
    /// <summary>A table row as callers write them (see the *TableRow classes): named values behind SetValue/GetValue.</summary>
    public class Row : Entity
    {
        public Dictionary<string, object> Values = new Dictionary<string, object>();
        public override void SetValue(string name, object value) { Values[name] = value; }
        /// <summary>
        /// TryGetValue leaves o at null for a name never set, so unknown names read as null instead
        /// of throwing.
        /// </summary>
        public override object GetValue(string name) { object o; Values.TryGetValue(name, out o); return o; }
    }

    public class FieldsTest
    {
        [Theory]
        [InlineData("tinyint", typeof(ByteFieldProperty), typeof(byte))]
        [InlineData("smallint", typeof(ShortFieldProperty), typeof(short))]
        [InlineData("int", typeof(IntFieldProperty), typeof(int))]
        [InlineData("bigint", typeof(LongFieldProperty), typeof(long))]
        [InlineData("decimal", typeof(DecimalFieldProperty), typeof(decimal))]
        [InlineData("float", typeof(DoubleFieldProperty), typeof(double))]
        [InlineData("nvarchar", typeof(StringFieldProperty), typeof(string))]
        [InlineData("datetime", typeof(DateFieldProperty), typeof(DateTime))]
        public void SqlTypeNameAndNetTypeGiveTheTypedProperty(string sqlType, Type property, Type fieldType)
        {
            FieldProperty p = FieldProperty.create(sqlType, "users", "c", "C");
            Assert.IsType(property, p);
            Assert.Equal(fieldType, p.FieldType);
            Assert.Equal("users.c", p.FullName());
            Assert.IsType(property, FieldProperty.NewInstance(fieldType));
            // Passing typeof(float) gives FloatFieldProperty, while the SQL name "float" maps to
            // the double-based property in the theory data.
            Assert.IsType<FloatFieldProperty>(FieldProperty.NewInstance(typeof(float)));
            // An SQL type name with no mapping returns null rather than throwing.
            Assert.Null(FieldProperty.NewInstance("geometry"));
        }

        [Fact]
        public void SchemaRowGivesLengthRangeNullabilityAndDefault()
        {
            var t = new DataTable();
            // Column names follow a schema table; every column is added untyped, so the numbers in
            // the rows below arrive as strings.
            foreach (var c in "TYPE_NAME TABLE_NAME COLUMN_NAME LENGTH PRECISION SCALE NULLABLE COLUMN_DEF".Split(' ')) t.Columns.Add(c);
            t.Rows.Add("nvarchar", "users", "name", 40, 20, null, 1, "('guest')");
            t.Rows.Add("decimal", "users", "price", 11, 5, 2, 0, "((0))");
            t.Rows.Add("smalldatetime", "users", "born", 4, 16, 0, 1, "(getdate())");

            var name = (StringFieldProperty)FieldProperty.NewInstance(t.Rows[0]);
            // LENGTH 40 becomes Length and PRECISION 20 becomes MaxLength; NULLABLE 1 is true; the
            // default "('guest')" loses its parentheses and quotes.
            Assert.Equal(new object[] { "users", "name", 40, 20, true, "guest" }, new object[] { name.TableName, name.FieldName, name.Length, name.MaxLength, name.IsNullable, name.DefaultValue });
            name.MinLength = 2;
            var nameCopy = (StringFieldProperty)name.Clone();
            // Resizing the clone to 30 gives Length 60, twice the size, while MinLength 2 set
            // before Clone carries over to the copy.
            nameCopy.setSize(30, 0, 0);
            Assert.Equal(new[] { 60, 2 }, new[] { nameCopy.Length, nameCopy.MinLength });
            var price = (DecimalFieldProperty)FieldProperty.NewInstance(t.Rows[1]);
            // Precision 5 with scale 2 leaves 3 integer digits, so the bound is 999.99 and its
            // negation; NULLABLE 0 gives false, and "((0))" gives 0m.
            Assert.Equal(new object[] { 999.99m, -999.99m, false, 0m }, new object[] { price.MaxValue, price.MinValue, price.IsNullable, price.DefaultValue });
            var born = (DateFieldProperty)FieldProperty.NewInstance(t.Rows[2]);
            Assert.Equal(new DateTime(2079, 6, 6), born.MaxValue);
            // Unlike the string and decimal defaults above, "(getdate())" does not yield a default
            // value, so it is null.
            Assert.Null(born.DefaultValue);
            // The two-argument form sets MaxLength to the given size.
            Assert.Equal(10, FieldProperty.create("nvarchar", 10).MaxLength);
            // Five digits with scale 0 give a maximum of 99999.
            Assert.Equal(99999, ((IntFieldProperty)FieldProperty.create("int", 5, 0)).MaxValue);
        }

        [Fact]
        public void EntityIsMappedFromDataRowAndReader()
        {
            var t = new DataTable();
            t.Columns.Add("u__id", typeof(int));
            t.Columns.Add("name", typeof(string));
            t.Rows.Add(7, "Taro");
            var row = new Row();
            // Without an alias, the "u__" prefix is still stripped, so "u__id" is stored under
            // "id".
            row.Map(t.Rows[0]);
            Assert.Equal(7, row.GetValue("id"));
            Assert.Equal("Taro", row.GetValue("name"));
            var aliased = new Row();
            aliased.Map(t.Rows[0], "u");
            Assert.Equal(7, aliased.GetValue("id"));
            var read = new Row();
            // Mapping from a data reader follows the same naming rules as mapping from a DataRow.
            using (IDataReader r = t.CreateDataReader()) { r.Read(); read.Map(r); }
            Assert.Equal(new object[] { 7, "Taro" }, new[] { read.GetValue("id"), read.GetValue("name") });
        }

        [Fact]
        public void EntityPropertyListsFieldsPrimaryKeysAndUpdateFields()
        {
            var props = new DefaultEntityProperty { EntityName = "users", Catalog = "sales", ModifiedByField = "upd_user", ModifiedAtField = "upd_at", CreatedByField = "ins_user" };
            FieldProperty id = FieldProperty.create(typeof(int), "users", "id", "Id", 0, 0, 0, false, null, true);
            FieldProperty name = FieldProperty.create(typeof(string), "users", "name", "Name");
            // With DoUpdate off, name drops out of UpdateFields, leaving only id.
            name.DoUpdate = false;
            props.fieldList.AddRange(new[] { id, name });
            props.primaryKeyList.Add(id);
            var copy = (DefaultEntityProperty)props.Clone();
            Assert.Equal(new[] { "id", "name" }, copy.Fields().Select(f => f.FieldName));
            Assert.Equal(new[] { "id" }, copy.PrimaryKeys().Select(f => f.FieldName));
            Assert.Equal(new[] { "id" }, copy.UpdateFields().Select(f => f.FieldName));
            Assert.Equal(new[] { "sales", "upd_user", "upd_at", "ins_user" }, new[] { copy.Catalog, copy.ModifiedByField, copy.ModifiedAtField, copy.CreatedByField });
            // Clone copies each FieldProperty, so the copy's "id" is a different object from the
            // original.
            Assert.NotSame(id, copy["id"]);
            copy.Alias = "u";
            Assert.Equal("u.name", copy["name"].FullName());
            // Setting Alias on the copy makes its fields qualify as "u.name", while the original
            // field still reports the table name.
            Assert.Equal("users.name", name.FullName());
        }

        [Fact]
        public void EnumerationsFindByIdAndDefault()
        {
            // The true argument marks the second item as the default, so getDefaultValue returns
            // its id, 2.
            var e = new Enumerations(new IEnumerationItem[] { new SimpleEnumerationItem(1, "Admin"), new SimpleEnumerationItem(2, "User", true) });
            Assert.Equal("Admin", e.findById(1).Name);
            Assert.Null(e.findById(3));
            Assert.Equal(2, e.getDefaultValue());
            Enumerations copy = e.clone();
            // Clearing the default on the clone must not touch the original, so clone copies the
            // default setting.
            copy.setNoDefault();
            Assert.Null(copy.getDefaultValue());
            Assert.Equal(2, e.getDefaultValue());
        }

        [Fact]
        public void TreeNodeGivesPathsAncestryAndFinds()
        {
            // The root has no name and adds nothing to paths, so b's path is "a/b".
            var root = new TreeNode();
            // A generic node and a plain TreeNode sit in one tree.
            var a = new GenericTreeNode<List<int>> { name = "a" };
            var b = new TreeNode { name = "b" };
            root.appendChild(a);
            a.appendChild(b);
            Assert.Equal("a/b", b.pathString);
            Assert.True(a.isAncestorOf(b) && b.isDescendantOf(a));
            Assert.False(b.isAncestorOf(a));
            Assert.Same(b, root.find(b.path));
            Assert.Same(a, root.find(new[] { "a" }));
            // A path whose last segment does not exist returns null.
            Assert.Null(root.find(new[] { "a", "x" }));
            a.removeChild(b);
            Assert.False(a.hasChild);
            // another branch holding a node of the same name as a
            var a2 = new TreeNode { name = "a" };
            root.appendChild(a2);
            // b now sits under a2, which has the same name as a, so ancestry follows node
            // identity, not matching names along the path.
            a2.appendChild(b);
            Assert.False(a.isAncestorOf(b) || b.isDescendantOf(a));
        }
    }
}
