/*
 * Reads and writes tree nodes stored as a nested set in SQL Server. Each row holds a
 * left_side/right_side interval enclosing its descendants, plus a deleted flag for soft deletes.
 * Every public operation opens a connection through connect and releases it through disconnect, in
 * a finally block; a counter lets nested calls such as save calling insert share one opened
 * connection. The SQL comes from virtual create methods that subclasses may replace, and the
 * ITreeDataAccess members cast to TEntity and delegate to the typed methods.
 */
using System;
using System.Collections.Generic;
using System.Data;
using OBVITIX.Models;

namespace OBVITIX.Database
{
    public class TreeDataAccess<TEntity, TProperty> : ITreeDataAccess
        where TEntity : ITreeNode, IEntity, new()
        where TProperty : IEntityProperty, new()
    {
        protected Connection connection;
        protected TProperty property;

        /// <summary>
        /// 0 means connect must open a connection. The injecting constructor starts at 1, so
        /// connect never replaces the injected connection and the matching disconnect calls never
        /// bring the count to 0 and close it.
        /// </summary>
        private int connectCounter;

        public TreeDataAccess(){
            this.property = new TProperty();
            connectCounter = 0;
        }
        public TreeDataAccess(Connection connection)
        {
            this.connection = connection;
            this.property = new TProperty();
            connectCounter = 1;
        }

        /// <summary>
        /// The increment sits in finally, so it happens even when opening fails. The caller's
        /// finally then runs disconnect, which keeps the count balanced. All callers shown pass no
        /// names, so the lookup receives an empty array.
        /// </summary>
        protected void connect(params string[] names)
        {
            try
            {
                if (connectCounter == 0)
                {
                    connection = ConnectionFactory.GetConnectionByName(names);
                    connection.Open();
                }
            }
            finally
            {
                connectCounter++;
            }
        }

        /// <summary>
        /// Closes once the count drops to 0 or below, which is at the outermost call for a
        /// connection opened by connect.
        /// </summary>
        protected void disconnect()
        {
            connectCounter--;
            if (!(connectCounter > 0))
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Each row of the first result table becomes a new TEntity through Map. The SQL orders
        /// rows by left_side, so the list follows tree order.
        /// </summary>
        public List<TEntity> findChildNodes(TEntity parentNode)
        {
            try
            {
                List<TEntity> list = new List<TEntity>();

                this.connect();

                var cmd = createFindChildNodesCommand(parentNode);
                using (var dataSet = this.connection.ExecuteQuery(cmd))
                {
                    foreach (DataRow row in dataSet.Tables[0].Rows)
                    {
                        TEntity node = new TEntity();
                        node.Map(row);
                        list.Add(node);
                    }
                }

                return list;
            }
            finally
            {
                this.disconnect();
            }
        }

        /// <summary>
        /// Returns default(TEntity), which is null for a class, when no row matches. If several
        /// rows matched, the last one mapped would be kept.
        /// </summary>
        public TEntity findOne(TEntity keySpec)
        {
            try
            {
                TEntity node = default(TEntity);

                this.connect();

                var cmd = createFindOneCommand(keySpec);
                using (var dataSet = this.connection.ExecuteQuery(cmd))
                {
                    foreach (DataRow row in dataSet.Tables[0].Rows)
                    {
                        node = new TEntity();
                        node.Map(row);
                    }
                }

                return node;
            }
            finally
            {
                this.disconnect();
            }
        }

        public List<TEntity> findAll()
        {
            try
            {

                List<TEntity> nodes = new List<TEntity>();

                this.connect();

                var cmd = createFindAllCommand();
                using (var dataSet = this.connection.ExecuteQuery(cmd))
                {
                    foreach (DataRow row in dataSet.Tables[0].Rows)
                    {
                        TEntity node = new TEntity();
                        node.Map(row);
                        nodes.Add(node);
                    }

                }
                return nodes;
            }
            finally
            {
                this.disconnect();
            }
        }

        /// <summary>
        /// The outer connect here raises the counter, so the nested connect in insert or update
        /// reuses the same connection, and only this method's disconnect closes it.
        /// </summary>
        public int save(TEntity node)
        {
            try
            {
                this.connect();
                if (node.IsNew)
                {
                    return insert(node);
                }
                else
                {
                    return update(node);
                }
            }
            finally
            {
                this.disconnect();
            }
        }

        public int insert(TEntity node)
        {
            try
            {
                this.connect();

                // Runs before the command is built, so an override can assign an id to the node
                // that gets inserted; ref lets it replace the node outright.
                this.setupId(ref node);

                var cmd = createInsertCommand(node);
                return this.connection.ExecuteUpdate(cmd);
            }
            finally
            {
                this.disconnect();
            }
        }

        /// <summary>
        /// A hook that does nothing by default; subclasses override it to prepare the id before
        /// insert.
        /// </summary>
        protected virtual void setupId(ref TEntity node)
        {
        }

        public int update(TEntity node)
        {
            try
            {
                this.connect();

                var cmd = createUpdateCommand(node);
                return this.connection.ExecuteUpdate(cmd);
            }
            finally
            {
                this.disconnect();
            }
        }

        public int delete(TEntity node)
        {
            try
            {
                this.connect();

                var cmd = createDeleteCommand(node);
                return this.connection.ExecuteUpdate(cmd);
            }
            finally
            {
                this.disconnect();
            }
        }

        /// <summary>
        /// Finds each live node's parent as the live node whose interval encloses child.left_side
        /// and has the largest left_side, which is the nearest ancestor. Example: root (1,8), A
        /// (2,7), C (3,4); for C both root and A enclose 3, MAX picks left_side 2, so A. Top-level
        /// nodes get a null parent_name through the outer join. {0} is replaced by the entity name
        /// inside brackets.
        /// </summary>
        virtual protected OBVITIX.Database.Command createFindAllCommand()
        {
            string text = "SELECT parent.name AS parent_name, child.*\r\n" +
                           "FROM [{0}] child\r\n" +
                           "LEFT OUTER JOIN [{0}] parent\r\n" +
                           "ON child.left_side >  parent.left_side and child.left_side < parent.right_side\r\n" +
                           "AND parent.deleted = 0 AND parent.left_side = (SELECT MAX(left_side)\r\n" +
                           "                          FROM [{0}]\r\n" +
                           "                         WHERE child.left_side > left_side\r\n" +
                           "                           AND child.left_side < right_side AND deleted = 0)\r\n" +
                           "where child.deleted = 0\r\n" +
                           "order by child.left_side";
            Command cmd = new Command(string.Format(text, this.property.EntityName),
                                      CommandType.Text);

            return cmd;
        }

        virtual protected OBVITIX.Database.Command createFindOneCommand(TEntity keySpec)
        {
            string text = "SELECT parent.name AS parent_name, child.*\r\n" +
                          "FROM [{0}] child\r\n" +
                          "LEFT OUTER JOIN [{0}] parent\r\n" +
                          "ON child.left_side >  parent.left_side and child.left_side < parent.right_side\r\n" +
                          "AND parent.deleted = 0 AND parent.left_side = (SELECT MAX(left_side)\r\n" +
                          "                          FROM [{0}]\r\n" +
                          "                         WHERE child.left_side > left_side\r\n" +
                          "                           AND child.left_side < right_side AND deleted = 0)\r\n" +
                          "\r\n" +
                          "where child.id = @id\r\n" +
                          "and  child.deleted = 0\r\n" +
                          "";

            Command cmd = new Command(string.Format(text, this.property.EntityName),
                                      CommandType.Text);
            // The id is bound as DbType.String here, while the child-node and delete commands bind
            // it as Int32.
            cmd.SetParameter(new Parameter("@id", DbType.String, keySpec.id));

            return cmd;
        }

        virtual protected OBVITIX.Database.Command createFindChildNodesCommand(TEntity parentNode)
        {
            string text = "SELECT parent.name AS parent_name, child.*\r\n" +
                          "FROM [{0}] child\r\n" +
                          "LEFT OUTER JOIN [{0}] parent\r\n" +
                          "ON child.left_side >  parent.left_side and child.left_side < parent.right_side\r\n" +
                          "AND parent.deleted = 0 AND parent.left_side = (SELECT MAX(left_side)\r\n" +
                          "                          FROM [{0}]\r\n" +
                          "                         WHERE child.left_side > left_side\r\n" +
                          "                           AND child.left_side < right_side AND deleted = 0)\r\n" +
                          "\r\n" +
                          "where ((@id = 0 and parent.id is null ) or ( parent.id = @id and parent.deleted = 0) )\r\n" +
                          "and  child.deleted = 0\r\n" +
                          "\r\n" +
                          "order by child.left_side";

            Command cmd = new Command(string.Format(text, this.property.EntityName),
                                      CommandType.Text);
            // A null parent node is turned into id 0, which requests the top-level nodes.
            if (parentNode == null)
            {
                cmd.SetParameter(new Parameter("@id", DbType.Int32, 0));
            }
            else
            {
                cmd.SetParameter(new Parameter("@id", DbType.Int32, parentNode.id));
            }

            return cmd;
        }


        virtual protected OBVITIX.Database.Command createInsertCommand(TEntity node)
        {
            // The batch finds an insertion point @r. If no row is named @parent_name, @r is the
            // largest right_side plus 1, making the node a new top-level node at the end; in an
            // empty table that is 1. Otherwise @r is the parent's right_side. Every bound at or
            // above @r moves up by 2 to open a gap, and the node takes (@r, @r+1), becoming the
            // parent's last child. Example: parent (1,2) gives @r=2, the parent becomes (1,4) and
            // the node (2,3). If a row with @id already exists, the update text {1} runs instead
            // of the insert text {2}.
            string text = "\r\n" +
                          "declare @r int;\r\n" +
                          "if not exists( select * from [{0}] where name = @parent_name  )\r\n" +
                          "begin\r\n" +
                          "  select @r = isnull(max(right_side),0) + 1\r\n" +
                          "  from [{0}]\r\n" +
                          "end\r\n" +
                          "else\r\n" +
                          "begin\r\n" +
                          "  select @r = right_side\r\n" +
                          "  from [{0}]\r\n" +
                          "  where [{0}].name = @parent_name;\r\n" +
                          "end\r\n" +
                          "UPDATE [{0}] SET right_side = right_side + 2 WHERE right_side >= @r;\r\n" +
                          "UPDATE [{0}] SET left_side = left_side + 2 WHERE left_side >= @r;\r\n" +
                          "if exists( select * from [{0}] where id = @id ) begin\r\n" +
                          "    {1}\r\n" +
                          "end\r\n" +
                          "else begin\r\n" +
                          "    {2}\r\n" +
                          "end\r\n" +
			              "";

            // Both builders are formatted into the batch. Their left_side and right_side
            // expressions refer to the @r that this batch declares, so their text works only
            // inside it.
            OBVITIX.Database.TableCommand.TableInsertCommand insertCommandBuilder = this.createInsertCommandBuilder(node);
            var insCmd = insertCommandBuilder.GetCommand();

            OBVITIX.Database.TableCommand.TableUpdateCommand updateCommandBuilder = this.createUpdateCommandBuilder(node);
            var updCmd = updateCommandBuilder.GetCommand();

            Command cmd = new Command(
                                 string.Format(text, this.property.EntityName, updCmd.Text, insCmd.Text),
                                 CommandType.Text);
            // With no parent the name is "", which sends the batch down the new top-level node
            // path unless some row is actually named "".
            if (node.parent == null)
            {
                cmd.Parameters.Add(new Parameter("@parent_name", ""));
            }
            else
            {
                cmd.Parameters.Add(new Parameter("@parent_name", node.parent.name));
            }
            cmd.Parameters.AddRange(insCmd.Parameters);

            return cmd;
        }

        protected OBVITIX.Database.TableCommand.TableInsertCommand createInsertCommandBuilder(TEntity node)
        {
            OBVITIX.Database.TableCommand.TableInsertCommand insertCommandBuilder = new OBVITIX.Database.TableCommand.TableInsertCommand(this.property.EntityName);

            foreach (var p in this.property.Fields())
            {
                if (p.DoUpdate)
                {
                    if (p.FieldName == "left_side")
                    {
                        insertCommandBuilder.AddInsert(new OBVITIX.Database.TableCommand.TableCommandColumn(p, "@r"));
                    }
                    else if (p.FieldName == "right_side")
                    {
                        insertCommandBuilder.AddInsert(new OBVITIX.Database.TableCommand.TableCommandColumn(p, "@r + 1"));
                    }
                    else if (p.FieldName == "created_at")
                    {
                        insertCommandBuilder.AddInsert(new OBVITIX.Database.TableCommand.TableCommandColumn(p, "getdate()"));
                    }
                    else if (p.FieldName == "modified_at")
                    {
                        insertCommandBuilder.AddInsert(new OBVITIX.Database.TableCommand.TableCommandColumn(p, "getdate()"));
                    }
                    else
                    {
                        insertCommandBuilder.AddInsert(p, node.GetValue(p.FieldName));
                    }
                }
            }
            return insertCommandBuilder;
        }

        protected OBVITIX.Database.TableCommand.TableUpdateCommand createUpdateCommandBuilder(TEntity node)
        {
            OBVITIX.Database.TableCommand.TableUpdateCommand updateCommandBuilder = new OBVITIX.Database.TableCommand.TableUpdateCommand(this.property.EntityName);
            foreach (var p in this.property.Fields())
            {
                if (p.DoUpdate)
                {
                    if (p.FieldName == "left_side")
                    {
                        updateCommandBuilder.AddUpdate(new OBVITIX.Database.TableCommand.TableCommandColumn(p, "@r"));
                    }
                    else if (p.FieldName == "right_side")
                    {
                        updateCommandBuilder.AddUpdate(new OBVITIX.Database.TableCommand.TableCommandColumn(p, "@r + 1"));
                    }
                    else if (p.FieldName == "created_at")
                    {
                    }
                    else if (p.FieldName == "modified_at")
                    {
                        updateCommandBuilder.AddUpdate(new OBVITIX.Database.TableCommand.TableCommandColumn(p, "getdate()"));
                    }
                    else if (p.FieldName == "deleted")
                    {
                        updateCommandBuilder.AddUpdate(new OBVITIX.Database.TableCommand.TableCommandColumn(p, "0"));
                    }
                    else if (p.FieldName == "id")
                    {
                        updateCommandBuilder.AddWhere(new OBVITIX.Database.TableCommand.ColumnValueCondition(p, "@" + p.FieldName, node.GetValue(p.FieldName), "="));
                    }
                    else
                    {
                        updateCommandBuilder.AddUpdate(p, node.GetValue(p.FieldName));
                    }
                }
            }

            return updateCommandBuilder;
        }

        /// <summary>
        /// A plain update that leaves the tree position and created_at untouched. It sets
        /// modified_at to getdate() and binds every other DoUpdate field.
        /// </summary>
        virtual public OBVITIX.Database.Command createUpdateCommand(TEntity node)
        {
            OBVITIX.Database.TableCommand.TableUpdateCommand updateCommandBuilder = new OBVITIX.Database.TableCommand.TableUpdateCommand(this.property.EntityName);
            foreach (var p in this.property.Fields())
            {
                if (p.DoUpdate)
                {
                    if (p.FieldName == "left_side")
                    {
                    }
                    else if (p.FieldName == "right_side")
                    {
                    }
                    else if (p.FieldName == "created_at")
                    {
                    }
                    else if (p.FieldName == "modified_at")
                    {
                        updateCommandBuilder.AddUpdate(new OBVITIX.Database.TableCommand.TableCommandColumn(p, "getdate()"));
                    }
                    else
                    {
                        updateCommandBuilder.AddUpdate(p, node.GetValue(p.FieldName));
                    }
                }
                // Key columns are matched whether or not they are updatable. The "@PK_" prefix, as
                // in "@PK_id", keeps the WHERE parameter apart from the SET parameter of the same
                // column.
                if (p.IsPrimaryKey)
                {
                    updateCommandBuilder.AddWhere(new OBVITIX.Database.TableCommand.ColumnValueCondition(p, "@PK_" + p.FieldName, node.GetValue(p.FieldName), "="));
                }
            }

            return updateCommandBuilder.GetCommand();
        }

        virtual public OBVITIX.Database.Command createDeleteCommand(TEntity node)
        {
            // Soft-deletes the node and its whole subtree, every row whose left_side lies between
            // @l and @r. It then closes the gap of width @w among rows that are still live.
            // Example: a node at (2,5) gives @w=4, so a live right_side of 8 becomes 4. Deleted
            // rows keep their old bounds.
            string text = "declare @l int;\r\n" +
                          "declare @r int;\r\n" +
                          "declare @w int;\r\n" +
                          "\r\n" +
                          "SELECT @l = left_side, @r = right_side, @w = right_side - left_side + 1\r\n" +
                          "FROM [{0}]\r\n" +
                          "WHERE id = @id;\r\n" +
                          "\r\n" +
                          "UPDATE [{0}] SET deleted = 1,modified_at = getdate() WHERE left_side between @l and @r;\r\n" +
                          "\r\n" +
                          "UPDATE [{0}] SET right_side = right_side - @w , modified_at = getdate() WHERE right_side >= @r and deleted = 0;\r\n" +
                          "UPDATE [{0}] SET left_side = left_side - @w, modified_at = getdate() WHERE left_side >= @r  and deleted = 0;\r\n" +
                          "";

            Command cmd = new Command(string.Format(text, this.property.EntityName),
                                      CommandType.Text);
            cmd.SetParameter(new Parameter("@id", DbType.Int32, node.id));

            return cmd;
        }

        /// <summary>
        /// Closes whichever connection is held, injected or opened by connect, then drops the
        /// reference. connectCounter is left unchanged.
        /// </summary>
        public void Dispose()
        {
            if (this.connection != null)
            {
                try
                {
                    this.connection.Close();
                }
                catch (Exception)
                {
                    throw;
                }
                this.connection = null;
            }
        }

        #region ITreeDataAccess member

        /// <summary>
        /// The interface members cast to TEntity, so a node of another implementing type throws
        /// InvalidCastException. When TEntity is a class, a null parent passes through and selects
        /// the top-level nodes.
        /// </summary>
        public List<ITreeNode> findChildNodes(ITreeNode parentNode)
        {
            var treeList = this.findChildNodes((TEntity)parentNode);
            var list = new List<ITreeNode>();
            foreach (var node in treeList)
            {
                list.Add(node);
            }

            return list;
        }

        public ITreeNode findOne(ITreeNode keySpec)
        {
            return this.findOne((TEntity)keySpec);
        }

        public int save(ITreeNode node)
        {
            return this.save((TEntity)node);
        }

        public int delete(ITreeNode node)
        {
            return this.delete((TEntity)node);
        }

        /// <summary>
        /// Lets callers that hold only the interface create a blank node of the concrete type.
        /// </summary>
        public ITreeNode newNode()
        {
            return new TEntity();
        }
        #endregion
    }
}
