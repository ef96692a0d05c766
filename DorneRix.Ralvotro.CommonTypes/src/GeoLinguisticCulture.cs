/*
 * Groups a language, a country or region, and a state or province into one culture value.
 */
namespace DorneRix.Ralvotro.CommonTypes
{
    public class GeoLinguisticCulture
    {
        public ThreeLetterISOLanguage ISOLanguage { get; set; }

        public ThreeLetterISOCountryRegion ISOCountryRegion { get; set; }

        public TwoLetterStateProvince ISOStateProvince { get; set; }

        #region constructor

        /// <summary>
        /// Leaves all three at their type defaults for later assignment; the other constructor sets
        /// them in one step.
        /// </summary>
        public GeoLinguisticCulture()
        {
        }

        public GeoLinguisticCulture(ThreeLetterISOLanguage setISOLanguage, ThreeLetterISOCountryRegion setISOCountryRegion, TwoLetterStateProvince setISOStateProvince)
        {
            this.ISOLanguage = setISOLanguage;
            this.ISOCountryRegion = setISOCountryRegion;
            this.ISOStateProvince = setISOStateProvince;
        }

        #endregion constructor

    }
}
