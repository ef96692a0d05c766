/*
 * The set of information types that a program knows, each at its own index position. Slot 0 is
 * "none" and slot 1 "unknown"; InformationTypesSpecification sizes its flag array from the count.
 */
using System.Collections.Generic;

namespace DorneRix.Ralvotro.CommonTypes
{
    public class InformationTypesMap
    {
        private List<InformationType> types = new List<InformationType>();

        /// <summary>
        /// A type must come at the next free index position, so positions and list order match.
        /// </summary>
        public InformationType AddType(InformationType type)
        {
            if (type == null)
                throw new System.ArgumentNullException("type");

            if (type.IndexPosition != types.Count)
                throw new InformationTypeException("The type.IndexPosition must be the next free position of the map.");

            types.Add(type);
            return type;
        }

        public int GetCountOfTypes()
        {
            return types.Count;
        }
    }
}
