/*
 * Static lookup tables for 36 venues, keyed by a venue id from 0 to 35, plus a difficulty level
 * worked out from the id alone.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AdvancedTennis
{
    // FIELD TYPE [1:Clay  2:Concrete  3:Grass]


    class CourtDescriptions
    {
        /// <summary>
        /// name, is_indoor and field_type are parallel arrays of 36 entries in one order, so adding
        /// or moving a venue means editing all three.
        /// </summary>
        public static readonly string[] name = new string[] { "Auckland, New Zealand",
		"Sydney, Australia", "Melbourne, Australia",
		"Bogota, Colombia",
		"Mephis, USA",
		"Dubai, UAE",
		"Monterrey, Mexico",
		"Indian Wells, USA",
		"Miami, USA",
		"Marbella, Spain",
		"Stuttgart, Germany",
		"Amsterdam, Holland",
		"Estoril, Portugal",
		"Rome, Italy",
		"Paris, France",
		"Birmingham, Great Britain",
		"Eastbourne, Great Britain",
		"London, Great Britain",
		"Palermo, Italy",
		"Portoroz, Slovenia",
		"Stanford, USA",
		"New Haven, USA",
		"Toronto, Canada",
		"New York, USA",
		"Guangzhou, China",
		"Quebec City, Canada",
		"Tokyo, Japan",
		"Linz, Austria",
		"Moscow, Russia",
		"Beijing, China",
		"Osaka, Japan",
		"Bali, Indonesia",
		"Doha, Qatar",
		"Montevideo, Uruguay",
		"Buenos Aires, Argentina",
		"Rio de Janeiro, Brazil"
	};

        public static readonly bool[] is_indoor = new bool[] { false, false, false, false,
		true, false, false, false, false, false, true, true, false, false, false,
		false, false, false, false, false, false, false, false, false, false, true,
		false, true, true, false, false, true, false, false, false, false
		};

        /// <summary>
        /// Reached only through GetFieldType; e.g. id 11 gives 3 and id 3 gives 1.
        /// </summary>
        private static readonly int[] field_type = new int[] { 2, 2, 2, 1, 2, 2, 2, 2, 2, 1, 1, 3, 1, 1, 1, 3, 3, 3, 1, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 3, 3, 3 };

        public static int GetFieldType(int id)
        {
            return field_type[id];
        }

        /// <summary>
        /// Cycles 1, 2, 3 as the id rises: 0 gives 1, 4 gives 2, 8 gives 3; a negative id gives 0
        /// or less.
        /// </summary>
        public static int GetGameDifficult(int id)
        {
            return (id % 3) + 1;
        }
    }
}
