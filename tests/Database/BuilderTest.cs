/*
 * Inserts roles 301 to 305 into acl_roles, then checks which ids come back from queries built two
 * ways: SelectCommandBuilder and the TableSelectCommand classes. The queries use IN, BETWEEN, OR
 * inside AND, raw string conditions with bound parameters, ordering, grouping and limit/offset,
 * and the test ends by deleting rows with both builder styles. Ids reads every result through the
 * acl_roles__id column, so each query must select the id under that name. All steps share one open
 * connection and the rows left by earlier steps, so the deletes of 301–302 and then 303–304 decide
 * what later assertions see.
 */
using System.Data;
using OBVITIX.Database;
using OBVITIX.Database.CommandBuilder;
using OBVITIX.Database.Expressions;
using OBVITIX.Database.TableCommand;
using OBVITIX.Models;
using Tests.Support;
using Xunit;

namespace Tests.Database
{
    /// <summary>D3: command builders and table commands with conditions, order and limit/offset on the stand-in's dialect.</summary>
    [Collection("MariaDb")]
    public class BuilderTest
    {
        /// <summary>
        /// xUnit constructs the class once for every test method, so MariaDb.Start runs before each
        /// test.
        /// </summary>
        public BuilderTest() { MariaDb.Start(); }

        /// <summary>
        /// Runs the query and returns each row's acl_roles__id in result order. The unboxing cast
        /// needs that column to come back as a 32-bit int, and a result without that column makes
        /// the DataRow indexer throw.
        /// </summary>
        private static int[] Ids(Connection db, Command command)
        {
            DataTable t = db.ExecuteQuery(command).Tables[0];
            int[] ids = new int[t.Rows.Count];
            for (int i = 0; i < ids.Length; i++) ids[i] = (int)t.Rows[i]["acl_roles__id"];
            return ids;
        }

        [Fact]
        public void SelectInsertDeleteWithConditions()
        {
            // Clearing the whole 300–399 range first lets reruns start empty, so the exact id
            // arrays asserted below can only hold rows inserted here.
            MariaDb.Execute("delete from acl_roles where id between 300 and 399");
            DefaultEntityProperty p = Tables.Roles();
            Connection db = ConnectionFactory.GetConnectionByName("default");
            ExpressionFactory f = db.getExpressionFactory();
            db.Open();
            try
            {
                for (int id = 301; id <= 305; id++)
                {
                    // Each insert must report one affected row. Only id 302 gets a NULL
                    // description, which the IS NULL query further down relies on to select 302
                    // alone.
                    Command insert = new InsertCommandBuilder(db).into("acl_roles").insert(p["id"], id).insert(p["name"], "r" + id)
                        .insert(p["description"], id == 302 ? null : "d").insert(p["deleted"], 0).getCommand();
                    Assert.Equal(1, db.ExecuteUpdate(insert));
                }

                // 399 is in the IN list but was never inserted, so only the three existing ids
                // match, and orderBy without a direction returns them ascending.
                SelectCommandBuilder s = new SelectCommandBuilder(db).from(p).select(p.Fields())
                    .where(f.columnValue(p["id"], new[] { 301, 303, 305, 399 }, "IN")).orderBy(p["id"]);
                Assert.Equal(new[] { 301, 303, 305 }, Ids(db, s.getCommand()));

                // The condition is (id BETWEEN 302 AND 304 OR name = 'r301') AND id <> 303. It
                // keeps 302, 304 and 301, and DESC orders them 304, 302, 301.
                s = new SelectCommandBuilder(db).from(p).select(p.Fields())
                    .where(f.complex().add(f.columnValue(p["id"], new[] { 302, 304 }, "BETWEEN")).or(f.columnValue(p["name"], "r301")))
                    .whereAnd(f.columnValue(p["id"], 303, "<>")).orderBy(p["id"], "DESC");
                Assert.Equal(new[] { 304, 302, 301 }, Ids(db, s.getCommand()));

                // BETWEEN 300 AND 399 matches all five ids, which run 305 down to 301 in DESC
                // order. Offset 1 skips 305 and limit 2 keeps 304 and 303.
                s = new SelectCommandBuilder(db).from(p).select(p.Fields()).where(f.columnValue(p["id"], new[] { 300, 399 }, "BETWEEN"))
                    .orderBy(p["id"], "DESC").limit(2).offset(1);
                Assert.Equal(new[] { 304, 303 }, Ids(db, s.getCommand()));

                // Both conditions are raw SQL joined with AND, and the second binds @min to 300
                // through a Parameter. Only 302 has a NULL description, so it is the single row.
                s = new SelectCommandBuilder(db).from(p).select(p.Fields()).where(f.strings("acl_roles.description IS NULL"))
                    .whereAnd(f.strings("acl_roles.id > @min", new Parameter("@min", 300)));
                Assert.Equal(new[] { 302 }, Ids(db, s.getCommand()));

                // a condition on a column expression string binds its value
                s = new SelectCommandBuilder(db).from(p).select(p.Fields()).where(new OBVITIX.Database.Expressions.ColumnValueCondition("acl_roles.name", "r304"));
                Assert.Equal(new[] { 304 }, Ids(db, s.getCommand()));
                // The column is named by its SQL text, and the IN list binds both values. 399 does
                // not exist, so only 303 comes back.
                s = new SelectCommandBuilder(db).from(p).select(p.Fields()).where(new OBVITIX.Database.Expressions.ColumnValueCondition("acl_roles.id", new[] { 303, 399 }, "IN"));
                Assert.Equal(new[] { 303 }, Ids(db, s.getCommand()));

                // a complex condition keeps every condition added to it
                var both = new OBVITIX.Database.Conditions.ComplexCondition();
                // The asserted result shows that the two AddCondition calls combine as AND. id IN
                // (301, 303) AND name <> 'r301' leaves only 303.
                both.AddCondition(f.columnValue(p["id"], new[] { 301, 303 }, "IN"));
                both.AddCondition(f.columnValue(p["name"], "r301", "<>"));
                Assert.Equal(new[] { 303 }, Ids(db, new SelectCommandBuilder(db).from(p).select(p.Fields()).where(both).getCommand()));

                // SQL Server's builder with an offset but no limit: every row, as on the LIMIT path
                s = new SelectCommandBuilder(ConnectionFactory.GetConnectionByName("sqlserver")).from(p).select(p.Fields())
                    .where(f.columnValue(p["id"], new[] { 303, 305 }, "IN")).orderBy(p["id"]).offset(1);
                // The command text comes from the sqlserver connection's builder but runs through
                // db, so this also requires that the default connection's server accepts that
                // builder's offset-only query.
                Assert.Equal(new[] { 303, 305 }, Ids(db, s.getCommand()));

                // Removes 301 and 302 and expects 2 affected rows, so the table commands below
                // work on 303, 304 and 305 only.
                Command delete = new DeleteCommandBuilder(db).from("acl_roles").where(f.columnValue(p["id"], new[] { 301, 302 }, "IN")).getCommand();
                Assert.Equal(2, db.ExecuteUpdate(delete));

                // TableSelectCommand joins its AddWhere conditions with AND. id IN (303, 304, 305)
                // and name <> 'r304' keep 303 and 305, which DESC returns as 305, 303.
                TableSelectCommand ts = new TableSelectCommand("acl_roles");
                ts.AddSelect(p["id"]);
                ts.AddWhere(new OBVITIX.Database.TableCommand.ColumnValueCondition(p["id"], new object[] { 303, 304, 305 }, "IN"));
                ts.AddWhere(new OBVITIX.Database.TableCommand.ColumnValueCondition(p["name"], "r304", "<>"));
                ts.AddOrderBy(p["id"], "DESC");
                Assert.Equal(new[] { 305, 303 }, Ids(db, ts.GetCommand()));

                // With the table aliased r, the columns are given as raw expressions. The select
                // therefore names its output acl_roles__id itself so that Ids can read it, and the
                // order column is added straight to the OrderBy list.
                ts = new TableSelectCommand("acl_roles", "r");
                ts.AddSelect(new TableCommandColumn("acl_roles__id", "r.id"));
                ts.AddWhere(new OBVITIX.Database.TableCommand.StringCondition("r.id BETWEEN 304 AND 305"));
                ts.OrderBy.Add(new TableCommandColumn("id", "r.id"));
                Assert.Equal(new[] { 304, 305 }, Ids(db, ts.GetCommand()));

                ts = new TableSelectCommand("acl_roles");
                ts.AddSelect(p["id"]);
                ts.AddWhere(new OBVITIX.Database.TableCommand.ColumnValueCondition(p["id"], new object[] { 303, 304, 305 }, "IN"));
                ts.AddGroupBy(p["id"]);
                // Grouping by the primary key makes every group a single row, so COUNT(*) = @one,
                // bound as Int32 1, holds for all three ids and the HAVING filters nothing out.
                ts.AddHaving(new OBVITIX.Database.TableCommand.StringCondition("COUNT(*) = @one", "@one", DbType.Int32, 1));
                ts.AddOrderBy(p["id"]);
                Assert.Equal(new[] { 303, 304, 305 }, Ids(db, ts.GetCommand()));

                TableDeleteCommand td = new TableDeleteCommand("acl_roles");
                // AddWhereAnd adds deleted = 0 to BETWEEN 303 AND 304. Every inserted row has
                // deleted 0, so two rows go and only 305 is left, which the count(*) below
                // confirms as 1.
                td.AddWhere(new OBVITIX.Database.TableCommand.ColumnValueCondition(p["id"], new object[] { 303, 304 }, "BETWEEN"));
                td.AddWhereAnd(new OBVITIX.Database.TableCommand.ColumnValueCondition(p["deleted"], 0, "="));
                Assert.Equal(2, db.ExecuteUpdate(td.GetCommand()));
                Assert.Equal(1, (int)db.ExecuteScalar(new Command("select count(*) from acl_roles where id between 300 and 399")));
            }
            finally { db.Close(); }
        }
    }
}
