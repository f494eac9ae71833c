/*
 * Loads 99 strings from the project resources into an array once, at construction, and then serves
 * them two ways: Item maps a number to its text and Index maps text back to its number. Both
 * methods read the same array, and nothing writes to it after the constructor. A string's number
 * therefore stays fixed for the life of the object.
 */
using System;
using Microsoft.Xna.Framework;

namespace AdvancedTennis
{
    /// <summary>
    /// Callers hold string numbers rather than text, and the number NN always means the resource
    /// named StringNN.
    /// </summary>
    public class Language
    {
        /// <summary>
        /// Equals the highest string number the constructor fills and the count of resources it
        /// reads.
        /// </summary>
        const int NUM_STRINGS = 99;
        /// <summary>
        /// Sized 100 so that index 99 is valid; entry 0 is never assigned and stays null.
        /// </summary>
        string[] text_items;

        public Language()
        {
            // Each StringNN is fetched once here and kept in the array, so a later change of
            // resources or culture does not alter the text held by an existing Language object.
            text_items = new string[100];

            // Starting at 1 puts StringNN at index NN, e.g. String01 at 1 and String99 at 99. Each
            // line advances i, so inserting or removing a line shifts every later string to a
            // different number.
            int i = 1;
            text_items[i] = AdvancedTennis.Properties.Resources.String01; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String02; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String03; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String04; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String05; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String06; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String07; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String08; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String09; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String10; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String11; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String12; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String13; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String14; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String15; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String16; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String17; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String18; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String19; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String20; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String21; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String22; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String23; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String24; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String25; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String26; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String27; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String28; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String29; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String30; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String31; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String32; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String33; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String34; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String35; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String36; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String37; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String38; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String39; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String40; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String41; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String42; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String43; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String44; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String45; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String46; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String47; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String48; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String49; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String50; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String51; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String52; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String53; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String54; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String55; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String56; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String57; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String58; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String59; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String60; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String61; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String62; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String63; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String64; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String65; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String66; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String67; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String68; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String69; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String70; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String71; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String72; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String73; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String74; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String75; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String76; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String77; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String78; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String79; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String80; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String81; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String82; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String83; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String84; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String85; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String86; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String87; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String88; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String89; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String90; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String91; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String92; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String93; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String94; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String95; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String96; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String97; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String98; i++;
            text_items[i] = AdvancedTennis.Properties.Resources.String99; i++;
        }

        /// <summary>
        /// Lets callers ask for any int without an exception. Indexes 1 to 99 return the text read
        /// at construction.
        /// </summary>
        public string Item(int idx)
        {
            // Only the array bounds are checked: -1 or 100 returns the literal text NULL. Index 0
            // passes the check and returns the unfilled entry, which is null rather than NULL, so
            // callers that need a non-null result must avoid 0.
            if (idx < 0 || idx >= text_items.Length)
                return "NULL";

            return text_items[idx];
        }

        /// <summary>
        /// Linear search over all 100 entries that returns the number of the first entry whose text
        /// compares equal to s, or -1 when none does.
        /// </summary>
        public int Index(string s)
        {
            // CompareTo is a culture-sensitive comparison, so equality here follows the current
            // culture's rules rather than an exact character-by-character match. A null s throws
            // NullReferenceException on the first call. Entry 0 is null, and any non-null string
            // compares greater than null, so index 0 is never returned.
            for (int i = 0; i < text_items.Length; i++)
                if (s.CompareTo(text_items[i]) == 0)
                    return i;
               
            // With duplicate texts the lowest number wins, so Index(Item(k)) gives k only when no
            // earlier entry holds the same text. For example, if entries 5 and 12 are equal,
            // Index(Item(12)) is 5.
            return -1;
        }
    }
}
