/*
 * Gives entity-level save, find, get and validate on top of Connection, with the table's field and
 * key descriptions taken from a TProperty object. DbModel keeps its own connection counter. Built
 * without a connection, its first connect fetches one by name and opens it, and the last
 * disconnect closes it. When a connection is supplied, the counter starts at 1, so the model never
 * opens or closes that connection itself. Each data method wraps its work in connect/disconnect
 * and hands the connection and property to a DataSource that does the SQL work. Transaction calls
 * go to the connection only when the model is not nested inside another connect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using OBVITIX.FieldProperties;
using OBVITIX.Log;
using OBVITIX.Models;
using OBVITIX.Database.Conditions;

namespace OBVITIX.Database
{
    /// <summary>
    /// Simple EntityProperty whose Fields and PrimaryKeys return the public lists as they are, so
    /// callers fill those lists directly.
    /// </summary>
    public class DefaultTableProperties : EntityProperty
    {
        public List<FieldProperty> fieldList;
        public List<FieldProperty> primaryKeyList;

        public DefaultTableProperties() 
        {
            fieldList = new List<FieldProperty>();
            primaryKeyList = new List<FieldProperty>();
        }

        public override IEnumerable<FieldProperty> Fields()
        {
            return fieldList;
        }

        public override IEnumerable<FieldProperty> PrimaryKeys()
        {
            return primaryKeyList;
        }
     }

    public class DbModel<TEntity, TProperty>
     where TEntity : Entity,new()
     where TProperty : EntityProperty,new()
    {
        protected TProperty property;
        protected Connection connection;

        /// <summary>
        /// Replaced on each validate call with that call's error messages; it is null before the
        /// first call.
        /// </summary>
        public List<String> messages ;
        /// <summary>
        /// Counts connect calls held by this model; a value of 1 set by the constructors or
        /// setConnection marks a connection owned by someone else.
        /// </summary>
        protected int connectionCount;

        /// <summary>
        /// default settings Entity, EntityProperty
        /// </summary>
        public DbModel()
        {
            property = new TProperty();
            connectionCount = 0;
        }
        /**
         * use the given connection
         */
        public DbModel(Connection connection)
        {
            
            connectionCount = 1;
            this.connection = connection;
            this.property = new TProperty();
        }
        public DbModel(Connection connection, TProperty property) {

            connectionCount = 1;
            this.connection = connection;
            this.property = property;
        }

        /** 
         * connect
         * use connection, name depending on connect
         */
        protected void connect(params string[] names) {
            try
            {
                // Only the first connect looks up a connection by the given names and opens it.
                // Later calls just raise the count, which rises in finally even if the lookup or
                // Open throws.
                if (connectionCount == 0)
                {
                    connection = ConnectionFactory.GetConnectionByName(names);
                    connection.Open();
                }
            }
            finally
            {
                connectionCount++;
            }
        }
        
        /** 
         * disconnect
         */
        protected void disconnect()
        {
            connectionCount--;
            // The connection is closed and dropped only when the count reaches 0. With a supplied
            // connection the count goes from 2 back to 1, so that connection stays open.
            if (connectionCount <= 0)
            {
                connection.Close();
                connection = null;
            }

        }

        /**
         * begin transaction
         */
        protected void beginTransaction() {
            // Goes to the connection only at depth 0 or 1, so calls made inside a connect block by
            // a model that opened its own connection are skipped.
            if(connectionCount<=1)
                connection.BeginTransaction();
        }
        /** 
         * commit transaction
         */
        protected void commitTransaction() {
            if (connectionCount <= 1)
                connection.CommitTransaction();
        }
        /** 
         * rollback transaction
         */
        protected void rollbackTransaction() {
            if(connectionCount<=1)
                connection.RollbackTransaction();
        }

        /**
         * setProperty
         */
        public void setProperty(TProperty property)
        {
            this.property = property;
        }

        /**
         * setConnection
         */
        public void setConnection(Connection connection) {
            // Marks the connection as supplied from outside, so later disconnect calls leave it
            // open.
            connectionCount = 1;
            this.connection = connection;
        }



        /* save
         * inserts, updates,  or performs nothing for each element of the collection parameter. 
         * result is the number of successful database operation.
         */
        public virtual int save(IEnumerable<TEntity> entities) {
            try
            {
                // connect takes no names, so a model without a supplied connection relies on how
                // ConnectionFactory handles an empty name list.
                connect();
                DataSource<TEntity> dataSource = connection.getDataSource<TEntity>();
                dataSource.setConnection(connection);
                dataSource.setProperty(property);
                int result = dataSource.save(entities);
                return result;
            }
            finally
            {
                disconnect();

            }

        }
        /**
         * save an entity object
         */
        public virtual int save(TEntity entity)
        {
            // Wraps the single entity in a one-element array and returns the count from the
            // collection overload.
            return this.save(new TEntity[] { entity });
        }

        /**
         * find - basic search function
         * Specify search condition in the Criteria class
         * result is a collection of TEntity
         */

        public virtual List<TEntity> find(Criteria c)
        {
            try
            {
                connect();
                // The DataSource comes from DataSourceFactory, unlike save, and is then bound to
                // this model's connection and property.
                DataSource<TEntity> source = DataSourceFactory.getDataSource<TEntity>();
                source.setConnection(connection);
                source.setProperty(this.property);
                List<TEntity> result = source.find(c);
                return result;
            }
            finally
            {
                disconnect();
            }
        }

        /**
         * get an entity object specifying the primary key
         */
        public virtual TEntity get(TEntity keyEntity)
        {
            try
            {
                connect();
                DataSource<TEntity> source = DataSourceFactory.getDataSource<TEntity>();
                source.setConnection(connection);
                source.setProperty(this.property);

                Criteria criteria = new Criteria();
                // Adds one equality condition for each primary-key field, using that field's value
                // in keyEntity. With no key fields, no condition is added.
                foreach (FieldProperty p in this.property.PrimaryKeys())
                {
                    criteria.AddWhere(new ColumnValueCondition(p, keyEntity.GetValue(p.FieldName), "="));
                }
                
                List<TEntity> list = source.find(criteria);
                
                // Only the first match is returned, and null is returned when there is none.
                if (list.Count > 0)
                    return list[0];

                return null;
            }
            finally
            {
                disconnect();
            }
        }
        
        
        /**
         * validate
         */
        public virtual bool validate(TEntity entity) {
            messages = new List<string>();
            Validator<TEntity, TProperty> validator = new Validator<TEntity, TProperty>(entity, this.property);
            bool result = true;
            // On failure the validator's messages are copied into messages and false is returned;
            // on success messages stays empty.
            if (!validator.Validate())
            {
                messages.AddRange(validator.ErrorMessages);
                return false;
            }
            return result;
        }

    }
}
