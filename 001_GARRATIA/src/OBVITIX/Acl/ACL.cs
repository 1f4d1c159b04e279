using OBVITIX.Models;

namespace OBVITIX.Acl
{
	/// <summary>
	/// The enum that defines object's authentication workability.
	/// </summary>
	public enum AclPrivilege
	{
		None = 0,
		Create = 1,
		Read = 2,
		Update = 4,
		Delete = 8,
		/// <summary>
		/// All is the four single-right bits combined, giving 15, so test a single right with a bit
		/// mask rather than by equality.
		/// </summary>
		All = Create|Read|Update|Delete
	}

	/// <summary>
	/// The interface of acl rule.
	/// </summary>
	public interface IAclRule : ITypedSerializable
	{
        int id { get; set;}
		string description { get; set;}
		AclPrivilege privilege { get; set;}
		string resourceName { get; set;}
		string roleName { get; set;}
	
		bool isAllowed(AclPrivilege priv);
		bool isDenied(AclPrivilege priv);

		void allow(AclPrivilege priv);
		void deny(AclPrivilege priv);
	}
}
