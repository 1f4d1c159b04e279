/*
 * Models a named link from an entity to a related table, with a multiplicity, its join conditions,
 * an optional factory that turns a result row into an entity, and child associations. Children are
 * kept in two lists, to-one and to-many, so associations form a tree. Each constructor that takes
 * arguments funnels into init, which also writes the alias onto the EntityProperty it is given.
 * add files children by multiplicity, and dump walks the tree depth-first to the trace output.
 */
using System.Collections.Generic;
using System.Data;
using OBVITIX.Database.Expressions;
using OBVITIX.Models;

namespace OBVITIX.Database
{
    public class Association
    {
        /// <summary>
        /// The multiplicity decides which child list add puts an association into. NONE is what the
        /// parameterless constructor leaves, and add ignores it.
        /// </summary>
        public enum Multiplicity
        {
            NONE,
            TO_ONE,
            TO_MANY
        }

        public string name;
        public Multiplicity multiplicity;
        /// <summary>
        /// The EntityProperty passed to a constructor is stored as it is, and init overwrites its
        /// Alias. If two associations share one instance, it ends up with the alias set by the last
        /// one built.
        /// </summary>
        public Models.EntityProperty baseTable;
        protected internal List<Expression> conditions;
        public List<Association> associationsToOne;
        public List<Association> associationsToMany;
        /// <summary>
        /// Receives a result row and an alias. Constructors without a creator leave createEntity
        /// null.
        /// </summary>
        public delegate OBVITIX.Models.Entity CreateEntityDelegate(DataRow row, string alias);
        public CreateEntityDelegate createEntity;

        /// <summary>
        /// baseTable stays null here until assigned, yet dump reads baseTable.EntityName, so it
        /// must be set before dumping.
        /// </summary>
        public Association()
        {
            name = "";
            baseTable = null;
            multiplicity = Multiplicity.NONE;
            conditions = new List<Expression>();
            associationsToOne = new List<Association>();
            associationsToMany = new List<Association>();
        }

        /// <summary>
        /// Overloads without an alias pass the property's current Alias. init keeps that alias
        /// unless it is null or empty, in which case it falls back to EntityName.
        /// associatedProperty must not be null, because its Alias is read here.
        /// </summary>
        public Association(string name,
                           Multiplicity multiplicity, EntityProperty associatedProperty,
                           params Expression[] conditions)
        {
            init(name, multiplicity, associatedProperty, associatedProperty.Alias, null, conditions);
        }

        public Association(string name,
                           Multiplicity multiplicity, EntityProperty associatedProperty,
                           CreateEntityDelegate creator,
                           params Expression[] conditions)
        {
            init(name, multiplicity, associatedProperty, associatedProperty.Alias, creator, conditions);
        }

        public Association(string name,
                           Multiplicity multiplicity, EntityProperty associatedProperty, string alias,
                           params Expression[] conditions)
        {
            init(name, multiplicity, associatedProperty, alias, null, conditions);
        }

        public Association(string name,
                           Multiplicity multiplicity, EntityProperty associatedProperty, string alias, CreateEntityDelegate creator,
                           params Expression[] conditions)
        {
            init(name, multiplicity, associatedProperty, alias, creator, conditions);
        }

        private void init(string name,
                          Multiplicity multiplicity, EntityProperty associatedProperty, string alias, CreateEntityDelegate creator,
                          params Expression[] conditions)
        {
            this.name = name;
            this.multiplicity = multiplicity;
            this.baseTable = associatedProperty;
            // Example: a property with EntityName "order" and alias null or "" gets Alias "order";
            // alias "o" gives Alias "o".
            if (string.IsNullOrEmpty(alias))
            {
                this.baseTable.Alias = this.baseTable.EntityName;
            }
            else
            {
                this.baseTable.Alias = alias;
            }
            this.createEntity = creator;
            this.conditions = new List<Expression>();
            // A params array is null only when a caller passes null explicitly; in that case the
            // condition list stays empty.
            if (conditions != null)
            {
                this.conditions.AddRange(conditions);
            }

            associationsToOne = new List<Association>();
            associationsToMany = new List<Association>();
        }

        /// <summary>
        /// Each child keeps its call order within its list, and duplicates are allowed. A child
        /// whose multiplicity is NONE is silently dropped.
        /// </summary>
        public void add(params Association[] associations)
        {
            foreach (var assoc in associations)
            {
                if (assoc.multiplicity == Multiplicity.TO_ONE)
                {
                    associationsToOne.Add(assoc);
                }
                else if (assoc.multiplicity == Multiplicity.TO_MANY)
                {
                    associationsToMany.Add(assoc);
                }
            }
        }

        /// <summary>
        /// Writes one line per association in the form "name entity multiplicity", then recurses
        /// into to-one children before to-many children. The output has no indentation, so depth
        /// cannot be seen in it.
        /// </summary>
        public void dump()
        {
            System.Diagnostics.Trace.Write(name);
            System.Diagnostics.Trace.Write(" ");
            System.Diagnostics.Trace.Write(baseTable.EntityName);
            System.Diagnostics.Trace.Write(" ");
            System.Diagnostics.Trace.Write(multiplicity.ToString());
            System.Diagnostics.Trace.WriteLine("");
            foreach (var assoc in associationsToOne)
            {
                assoc.dump();
            }
            foreach (var assoc in associationsToMany)
            {
                assoc.dump();
            }
        }
    }
}
