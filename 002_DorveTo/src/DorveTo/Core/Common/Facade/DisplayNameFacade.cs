/*
 * Builds, orders and parses display names made of a text descriptor and an optional number joined
 * by " # ". GetDisplayName and GetDescriptorAndNumberFromDisplayName work as a pair, and
 * CompareDisplayNames sorts on the same two parts without building the string.
 */
using System;

namespace DorveTo.Core.Common.Facade
{
    internal static class DisplayNameFacade
    {
        public static string GetDisplayName(string itemDescriptor, int? itemNumber)
        {
            string displayName;
            // Only an exactly empty descriptor counts as missing. Results are "Road # 3", "Road",
            // "# 3", or "New" when both parts are absent.
            if (itemDescriptor != string.Empty)
            {
                if (itemNumber != null)
                {
                    displayName = $"{itemDescriptor} # {itemNumber.Value}";
                }
                else
                {
                    displayName = itemDescriptor;
                }
            }
            else if (itemNumber != null)
            {
                displayName = $"# {itemNumber.Value}";
            }
            else
            {
                displayName = "New";
            }

            return displayName;
        }

        public static int CompareDisplayNames(string itemDescriptor1, int? itemNumber1, string itemDescriptor2, int? itemNumber2)
        {
            // Descriptors are compared ordinally ignoring case, and a descriptor difference
            // decides the order by itself, returning any nonzero value. Numbers are compared only
            // when the descriptors match.
            var compareDescriptionsResult = string.Compare(itemDescriptor1, itemDescriptor2, StringComparison.OrdinalIgnoreCase);
            if (compareDescriptionsResult != 0)
            {
                return compareDescriptionsResult;
            }

            // A missing number sorts before any present number.
            if (itemNumber1 == null)
            {
                if (itemNumber2 == null)
                {
                    // same
                    return 0;
                }
                else
                {
                    // smaller
                    return -1;
                }
            }
            else // itemNumber1 != null
            {
                if (itemNumber2 == null)
                {
                    // bigger
                    return 1;
                }
                else
                {
                    if (itemNumber1.Value < itemNumber2.Value)
                    {
                        // smaller
                        return -1;
                    }
                    else if (itemNumber1.Value == itemNumber2.Value)
                    {
                        // same
                        return 0;
                    }
                    else
                    {
                        // bigger
                        return 1;
                    }
                }
            }
        }

        public static Tuple<string, int?> GetDescriptorAndNumberFromDisplayName(string displayName)
        {
            // The last '#'-separated piece, trimmed, must parse as an int. Earlier pieces are
            // joined without their '#' characters and end-trimmed, so "Road # 3" gives ("Road", 3)
            // and "A#B # 3" gives ("AB", 3). Otherwise the whole name comes back with a null
            // number.
            var displayNameSplit = displayName.Split('#');
            if (displayNameSplit.Length >= 2)
            {
                // successfully split into number+
                if (int.TryParse(displayNameSplit[displayNameSplit.Length - 1].Trim(), out var number))
                {
                    // last portion parsed into number
                    var descriptor = string.Empty;
                    for (var i = 0; i < displayNameSplit.Length - 1; i++)
                    {
                        descriptor += displayNameSplit[i];
                    }

                    descriptor = descriptor.TrimEnd();
                    return new Tuple<string, int?>(descriptor, number);
                }
            }

            //parse failed
            return new Tuple<string, int?>(displayName, null);
        }
    }
}
