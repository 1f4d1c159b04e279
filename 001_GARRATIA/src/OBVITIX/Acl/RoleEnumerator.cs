namespace OBVITIX.Acl {
	using System.Collections;
	using System.Collections.Generic;
	using OBVITIX.Auth;

	public class RoleEnumerator : IEnumerator<IAclRole>{
		private IList list;
		private IEnumerator ee;

		public RoleEnumerator() {
			this.ee = null;
		}

		public RoleEnumerator(IList initList) {
			this.list = initList;
			this.ee = list.GetEnumerator();
		}

		#region IEnumerator メンバ

		public IAclRole Current {
			get {
				return this.ee.Current as IAclRole;
			}
		}

		public void Dispose() {
		}

		object IEnumerator.Current {
			get { return this.ee.Current; }
		}

		public bool MoveNext() {
			if (ee == null) return false;
			return ee.MoveNext();
		}

		public void Reset() {
			this.ee.Reset();
		}

		#endregion
	}
}
