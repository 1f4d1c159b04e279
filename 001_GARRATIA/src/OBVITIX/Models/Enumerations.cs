/*
 * A list of enumeration items with lookups by Id and helpers for the default flag. findById
 * returns the first item whose Id compares equal, getDefaultValue returns the Id of the first item
 * marked IsDefault, and clone copies each item through its own Clone.
 */
using System.Collections;
using System.Collections.Generic;

namespace OBVITIX.Models
{
  public class Enumerations : List<IEnumerationItem> {
    public Enumerations() :base() {}
    public Enumerations(IEnumerable<IEnumerationItem> original) {
      AddRange(original);
    }
    public int findIndexById(object id) {
      return this.FindIndex( delegate(IEnumerationItem item) {
        // Comparer.Default calls CompareTo on item.Id, so ids must be of one type: an Int32 Id
        // compared with a long or a string throws ArgumentException rather than returning false.
        // Two nulls count as equal.
        return (Comparer.Default.Compare(item.Id, id) == 0);
      });
    }
    public IEnumerationItem findById(object id) {
        int index = findIndexById(id);
        if (index < 0) return null;
        return this[index];
    }

    public object getDefaultValue() {
        int index = this.FindIndex(delegate(IEnumerationItem item) {
            return item.IsDefault;
        });
        if (index < 0) {
            return null;
        }
        return this[index].Id;
    }

    public Enumerations clone() {
      Enumerations result = new Enumerations();
      foreach( IEnumerationItem item in this) {
        result.Add(item.Clone() as IEnumerationItem);
      }
      return result;
    }

    public void setDefault(bool isDefault) {
      foreach (IEnumerationItem item in this) {
        item.IsDefault = isDefault;
      }
    }

    public void setNoDefault() {
      setDefault(false);
    }
  }
}
