/*
 * A typed list of StyleSheetReference items, with all of its behavior inherited from Collection.
 * Callers and subclasses must hold at least Minimal ASP.NET hosting permission.
 */
using System.Collections.ObjectModel;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;

namespace OBVITIX.Web.Controls
{
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand,Level=AspNetHostingPermissionLevel.Minimal)]
	public class StyleSheetReferenceCollection : Collection<StyleSheetReference>
	{
	}
}
