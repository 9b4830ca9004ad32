/*
 * Non-generic list that also exposes a current item as an object.
 */
using System.Collections;

internal interface IItemCollection4 : IList, ICollection, IEnumerable
{
	object GetCurrentItem();
}
