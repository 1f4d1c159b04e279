/*
 * Holds one style sheet path for use as an item in StyleSheetReferenceCollection. The
 * parameterless constructor starts the path as an empty string, which matches the DefaultValue on
 * Path that the designer shows under Behavior.
 */
using System.ComponentModel;
using System.Web.UI;

namespace OBVITIX.Web.Controls
{
	public class StyleSheetReference 
    {
        private string _path;

		public StyleSheetReference() 
        {
            _path = "";
		}

        public StyleSheetReference(string path)
        {
            _path = path;
        }

		[DefaultValue("")]
		[Category("Behavior")]
		public string Path 
        {
            get 
            {
                return _path;
            }
            set 
            {
                _path = value;
            }
        }
	}
}
