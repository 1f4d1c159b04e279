/*
 * Typed data access for the auth_users table, binding the base TableAccess to AuthUsersTableRow
 * and AuthUsersTableProperty. Each constructor sets the inherited connection and property fields.
 */
namespace OBVITIX.Auth.Model.TableAccess
{

	using System;
	
	/// <summary>
	/// This class inherits OBVITIX.Database.TableAccess and
	/// is to access the table auth_users.
	/// </summary>
	[System.Serializable]
	public class AuthUsersTableAccess : OBVITIX.Database.TableAccess<OBVITIX.Auth.Model.TableRow.AuthUsersTableRow, OBVITIX.Auth.Model.TableProperty.AuthUsersTableProperty>
	{
		/// <summary>
		/// The protected parameterless form uses the connection registered under the name
		/// "default".
		/// </summary>
		protected AuthUsersTableAccess()
		{
			connection = OBVITIX.Database.ConnectionFactory.GetConnectionByName("default");
			property = new OBVITIX.Auth.Model.TableProperty.AuthUsersTableProperty();
		}
		public AuthUsersTableAccess(OBVITIX.Database.Connection db)
		{
			connection = db;
			property = new OBVITIX.Auth.Model.TableProperty.AuthUsersTableProperty();
		}

		public AuthUsersTableAccess(OBVITIX.Database.Connection db, OBVITIX.Auth.Model.TableProperty.AuthUsersTableProperty property)
		{
			connection = db;
			this.property = property;
		}
	}
}
