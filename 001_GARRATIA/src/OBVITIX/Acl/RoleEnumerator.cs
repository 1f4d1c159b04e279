/*
 * Wraps a non-generic IList as an enumerator of IAclRole, passing MoveNext, Reset and Current
 * through to the list's own enumerator.
 */
namespace OBVITIX.Acl {
	using System.Collections;
	using System.Collections.Generic;
	using OBVITIX.Auth;

	public class RoleEnumerator : IEnumerator<IAclRole>{
		private IList list;
		private IEnumerator enumerator;

		public RoleEnumerator() {
			this.enumerator = null;
		}

		public RoleEnumerator(IList initList) {
			this.list = initList;
			this.enumerator = list.GetEnumerator();
		}

		#region IEnumerator メンバ

		public IAclRole Current {
			get {
				// An item that is not an IAclRole comes back as null here instead of raising a
				// cast error.
				return this.enumerator.Current as IAclRole;
			}
		}

		public void Dispose() {
		}

		object IEnumerator.Current {
			get { return this.enumerator.Current; }
		}

		public bool MoveNext() {
			// The parameterless constructor leaves no enumerator, so the sequence is empty and
			// MoveNext returns false at once.
			if (enumerator == null) return false;
			return enumerator.MoveNext();
		}

		public void Reset() {
			this.enumerator.Reset();
		}

		#endregion
	}
}
