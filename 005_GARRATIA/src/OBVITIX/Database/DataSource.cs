/*
 * Reads and writes one table's rows as entities of type T, driven by the EntityProperty metadata
 * and the Connection given through the two setters; both must be set before find or save. find
 * builds a SELECT from the criteria and maps each result row into a new T. save walks the entities
 * and issues at most one insert, update or delete per entity according to its flags. Each call
 * opens the connection and closes it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using OBVITIX.Database.CommandBuilder;
using OBVITIX.Database.Expressions;
using OBVITIX.Database.TableCommand;
using OBVITIX.FieldProperties;
using OBVITIX.Models;

namespace OBVITIX.Database
{
    /// <summary>
    /// Table access by entity: find by Criteria, save by the entity state (new, modified, deleted).
    /// </summary>
    public class DataSource<T> where T : Entity, new()
    {
        protected Connection connection;
        protected EntityProperty property;

        public DataSource()
        {
            connection = null;
            property = null;
        }

        public void setConnection(Connection connection)
        {
            this.connection = connection;
        }

        public void setProperty(EntityProperty property)
        {
            this.property = property;
        }

        /// <summary>
        /// select the rows matching the criteria (where, order, limit/offset)
        /// </summary>
        public List<T> find(Criteria criteria)
        {
            SelectCommandBuilder builder = new SelectCommandBuilder(connection);
            builder.from(property);
            builder.select(property.Fields());
            builder.setCriteria(criteria);

            string alias = property.Alias;
            // Rows are mapped by column alias, so an entity without an alias falls back to its
            // entity name.
            if (alias == "") alias = property.EntityName;

            List<T> result = new List<T>();
            try
            {
                connection.Open();
                DataSet ds = connection.ExecuteQuery(builder.getCommand());
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    T entity = new T();
                    entity.Map(row, alias);
                    // Loaded rows already exist in the table, so a later save updates or deletes
                    // them instead of inserting them.
                    entity.IsNew = false;
                    result.Add(entity);
                }
            }
            finally
            {
                connection.Close();
            }
            return result;
        }

        /// <summary>
        /// inserts (IsNew), updates (IsModified), deletes (IsDeleted) or performs nothing for each entity.
        /// result is the number of affected rows.
        /// </summary>
        public int save(IEnumerable<T> entities)
        {
            int result = 0;
            try
            {
                connection.Open();
                // One database timestamp is read per save call and reused for every created-at and
                // modified-at value, so all rows written together carry the same time.
                DateTime now = connection.SystemDate();
                foreach (T entity in entities)
                {
                    // Deleted is checked first. A new entity that was then deleted never reached
                    // the table, so nothing is sent for it and it adds nothing to the result.
                    if (entity.IsDeleted)
                    {
                        if (!entity.IsNew) result += connection.ExecuteUpdate(buildDeleteCommand(entity));
                    }
                    else if (entity.IsNew)
                    {
                        result += connection.ExecuteUpdate(buildInsertCommand(entity, now));
                        // Both flags are cleared, so saving the same entity again does nothing. If
                        // ExecuteUpdate throws, the flags of that entity and of the ones after it
                        // stay as they were.
                        entity.IsNew = false;
                        entity.IsModified = false;
                    }
                    else if (entity.IsModified)
                    {
                        result += connection.ExecuteUpdate(buildUpdateCommand(entity, now));
                        entity.IsModified = false;
                    }
                }
            }
            finally
            {
                connection.Close();
            }
            return result;
        }

        public int save(T entity)
        {
            return save(new T[] { entity });
        }

        protected string tableName()
        {
            return connection.QuoteTableName(property.Catalog, property.Schema, property.EntityName);
        }

        protected Command buildInsertCommand(T entity, DateTime now)
        {
            InsertCommandBuilder builder = new InsertCommandBuilder(connection);
            builder.into(tableName());
            foreach (FieldProperty p in property.UpdateFields())
            {
                // Both timestamp columns get the database time on insert, whatever values the
                // entity holds.
                if (property.IsCreatedAtField(p) || property.IsModifiedAtField(p))
                    builder.insert(p, now);
                else
                    builder.insert(p, entity.GetValue(p.FieldName));
            }
            return builder.getCommand();
        }

        protected Command buildUpdateCommand(T entity, DateTime now)
        {
            TableUpdateCommand command = new TableUpdateCommand(tableName());
            foreach (FieldProperty p in property.Fields())
            {
                if (p.IsPrimaryKey)
                {
                    // Primary keys only form the WHERE clause and are never set. The modified-at
                    // column always gets now, and the created-at column is left untouched.
                    command.AddWhere(new OBVITIX.Database.TableCommand.ColumnValueCondition(p, "@PK_" + p.FieldName, entity.GetValue(p.FieldName), "="));
                }
                else if (property.IsModifiedAtField(p))
                {
                    command.AddUpdate(p, now);
                }
                else if (p.DoUpdate && !property.IsCreatedAtField(p))
                {
                    command.AddUpdate(p, entity.GetValue(p.FieldName));
                }
            }
            return command.GetCommand();
        }

        protected Command buildDeleteCommand(T entity)
        {
            ExpressionFactory factory = connection.getExpressionFactory();
            DeleteCommandBuilder builder = new DeleteCommandBuilder(connection);
            builder.from(tableName());
            foreach (FieldProperty p in property.PrimaryKeys())
            {
                builder.where(factory.columnValue(p, entity.GetValue(p.FieldName)));
            }
            return builder.getCommand();
        }
    }
}
