// ------------------------------------------------------------------
// Name        : AuthAutoLoginFormAdapter
// Namespace   : OBVITIX.Web.Auth.Model
// Description : This is AuthAutoLoginFormAdapter class.
//              
// Create Date : 2012-05-29 22:25:51
//
// ------------------------------------------------------------------
using OBVITIX.Models;
using System ;
using OBVITIX.Util;

namespace OBVITIX.Web.Auth.Model {
	/// <summary>
	/// フォームアダプタのクラスです。<br/>
	/// </summary>
	[System.Serializable]
	public class AuthAutoLoginFormAdapter : AuthAutoLoginTableFormAdapter {
	}
}
