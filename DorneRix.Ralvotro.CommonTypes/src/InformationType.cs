/*
 * Holds a name and an index position fixed at construction, since both properties are read-only.
 */
namespace DorneRix.Ralvotro.CommonTypes
{
    public sealed class InformationType
    {
        #region Sealed static "enum" values

        private string name;
        public string Name
        {
            get
            {
                return this.name;
            }
        }


        /// <summary>
        /// The only constructor always overwrites this -1 initializer.
        /// </summary>
        private int indexPosition = -1;
        public int IndexPosition
        {
            get
            {
                return this.indexPosition;
            }
        }

        #endregion
        
        public InformationType(string setName, int setIndexPosition)
        {
            this.name = setName;
            this.indexPosition = setIndexPosition;
        }
    }
}
