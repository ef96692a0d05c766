/*
 * Keeps a fixed-length flag array with one bool per position of an InformationTypesMap. Position 0
 * means no type and position 1 means unknown type. The Set and UnSet methods keep flag 0 in step
 * with the rest: it is cleared when a position above 0 is set, and restored when an unset leaves
 * positions 1 and up all false. The comparison methods and GetTypesFromAnotherInstance throw
 * InformationTypeException unless both arrays have equal length. Copy rebuilds from the same map,
 * so it needs that map to be set.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.Serialization;

namespace DorneRix.Ralvotro.CommonTypes
{
    /// <summary>
    /// Only DataMember members are serialized, and data contract deserialization does not run the
    /// constructor, so a deserialized instance has a null InfoTypesMap.
    /// </summary>
    [DataContract(IsReference = true)]
    public class InformationTypesSpecification
    {
        private int capacity;
        private InformationTypesMap infoTypesMap;
        private bool[] typesContained;

        public InformationTypesMap InfoTypesMap
        {
            get => infoTypesMap;
            set => infoTypesMap = value;
        }

        /// <summary>
        /// The setter rejects null or fewer than two flags, because positions 0 and 1 are read
        /// without bounds checks elsewhere. The array is stored, not copied, so later changes to
        /// the caller's array show here.
        /// </summary>
        [DataMember]
        public virtual bool[] TypesContained
        {
            get => typesContained;
            set
            {
                if (value == null || value.Length < 2)
                {
                    throw new InformationTypeException(
                        "The TypesContained collection of InformationTypesSpecification cannot be null or have fewer than 2 elements.");
                }
                typesContained = value;
            }
        }

        /// <summary>
        /// Members without an Order are read first on deserialization, so these setters write
        /// positions 0 and 1 of the already loaded array. While the array is null, the getter
        /// returns false and the setter does nothing.
        /// </summary>
        [DataMember(Order = 0)]
        public bool IsNone
        {
            get
            {
                if (typesContained != null)
                    return TypesContained[0];
                return false;
            }
            set
            {
                if (typesContained != null)
                    TypesContained[0] = value;
            }
        }

        [DataMember(Order = 1)]
        public bool IsUnknown
        {
            get
            {
                if (typesContained != null)
                    return TypesContained[1];
                return false;
            }
            set
            {
                if (typesContained != null)
                    TypesContained[1] = value;
            }
        }

        /// <summary>
        /// Throws InformationTypeException for a null map or for a map with fewer than two types.
        /// Otherwise it starts with only the none flag set.
        /// </summary>
        public InformationTypesSpecification(InformationTypesMap setInfoTypesMap)
        {
            if (setInfoTypesMap == null)
                throw new InformationTypeException("The setInfoTypesMap argument cannot be null!");
            else
                infoTypesMap = setInfoTypesMap;

            var numTypes = infoTypesMap.GetCountOfTypes();
            if (numTypes < 2)
                throw new InformationTypeException("Capacity must be greater than 2!");
            else
                Initialize(numTypes);
        }

        /// <summary>
        /// Replaces the array with a new one of setCapacity entries that has only position 0 true,
        /// so earlier flags are lost. It writes the field directly, bypassing the setter's length
        /// check.
        /// </summary>
        public void Initialize(int setCapacity)
        {
            capacity = setCapacity;
            typesContained = new bool[setCapacity];

            //None is set to true by default
            TypesContained[0] = true;
        }

        /// <summary>
        /// Example with five positions starting as [T,F,F,F,F]. A type at position 3 gives
        /// [F,F,F,T,F]. Position 1 then gives [F,T,F,T,F], so unknown can sit beside specific
        /// types, and a later position 4 clears unknown again. Setting position 0 turns none on
        /// without clearing anything else.
        /// </summary>
        public void SetType(InformationType type)
        {
            if (type == null)
                throw new ArgumentNullException("type");

            if (type.IndexPosition >= TypesContained.Length)
            {
                throw new InformationTypeException("The type.IndexPosition does not fit within this type specification.");
            }

            if (type.IndexPosition < 0 || type.IndexPosition >= typesContained.Length)
            {
                throw new ArgumentOutOfRangeException("type.IndexPosition");
            }

            TypesContained[type.IndexPosition] = true;

            if (type.IndexPosition > 0)
            {
                TypesContained[0] = false;
            }

            if (type.IndexPosition > 1)
            {
                TypesContained[1] = false;
            }
        }

        /// <summary>
        /// Follows the same flag rules as SetType but takes the raw position, and any out-of-range
        /// index throws ArgumentOutOfRangeException.
        /// </summary>
        public void SetTypeByIndex(int index)
        {
            if (index < 0 || index >= typesContained.Length)
            {
                throw new ArgumentOutOfRangeException("type.IndexPosition");
            }

            TypesContained[index] = true;

            if (index > 0)
            {
                TypesContained[0] = false;
            }

            if (index > 1)
            {
                TypesContained[1] = false;
            }
        }

        /// <summary>
        /// Clears the position, then sets none only when positions 1 and up are all false. Example:
        /// [F,F,T,F] minus position 2 gives [T,F,F,F]. Unsetting position 0 while all other flags
        /// are false turns it straight back on.
        /// </summary>
        public void UnSetType(InformationType type)
        {
            if (type == null)
                throw new ArgumentNullException("type");

            if (type.IndexPosition >= TypesContained.Length)
            {
                throw new InformationTypeException("The type.IndexPosition does not fit within this type specification.");
            }

            if (type.IndexPosition < 0 || type.IndexPosition >= typesContained.Length)
            {
                throw new ArgumentOutOfRangeException("type.IndexPosition");
            }

            TypesContained[type.IndexPosition] = false;

            var foundSet = false;
            for (int i = 1; i < TypesContained.Length; i++)
            {
                if (TypesContained[i])
                {
                    foundSet = true;
                    break;
                }
            }

            if (!foundSet)
            {
                TypesContained[0] = true;
            }
            else
            {
                TypesContained[0] = false;
            }
        }

        /// <summary>
        /// Index-based form of UnSetType with the same none rule.
        /// </summary>
        public void UnSetTypeByIndex(int index)
        {
            if (index < 0 || index >= typesContained.Length)
            {
                throw new ArgumentOutOfRangeException("type.IndexPosition");
            }

            TypesContained[index] = false;

            var foundSet = false;
            for (int i = 1; i < TypesContained.Length; i++)
            {
                if (TypesContained[i])
                {
                    foundSet = true;
                    break;
                }
            }

            if (!foundSet)
            {
                TypesContained[0] = true;
            }
            else
            {
                TypesContained[0] = false;
            }
        }

        /// <summary>
        /// Reads one flag. A position past the end throws InformationTypeException.
        /// </summary>
        public bool GetIsType(InformationType type)
        {
            if (type == null)
                throw new ArgumentNullException("type");

            if (type.IndexPosition >= TypesContained.Length)
            {
                throw new InformationTypeException("The type.IndexPosition is greater than this type's specification.");
            }

            return TypesContained[type.IndexPosition];
        }

        /// <summary>
        /// True when some position flagged in typesToCheckFor is also flagged here. Position 0
        /// takes part, so two specifications that both have only none set match each other.
        /// </summary>
        public bool ContainsAnyTypes(InformationTypesSpecification typesToCheckFor)
        {
            if (typesToCheckFor.TypesContained.Length != TypesContained.Length)
            {
                throw new InformationTypeException("typesToCheckFor is not the same specification as type's specification.");
            }

            for (int i = 0; i < typesToCheckFor.TypesContained.Length; i++)
            {
                if (typesToCheckFor.TypesContained[i] == true && TypesContained[i] == typesToCheckFor.TypesContained[i])
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when some position flagged in typesToCheckFor is not flagged here. An argument with
        /// no flags at all gives false.
        /// </summary>
        public bool IsMissingOneOrMoreOfTheTypes(InformationTypesSpecification typesToCheckFor)
        {
            if (typesToCheckFor.TypesContained.Length != TypesContained.Length)
            {
                throw new InformationTypeException("typesToCheckFor is not the same specification as type's specification.");
            }

            for (int i = 0; i < typesToCheckFor.TypesContained.Length; i++)
            {
                if (typesToCheckFor.TypesContained[i] == true && TypesContained[i] != typesToCheckFor.TypesContained[i])
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True only when typesToCheckFor flags at least one position and every flagged position is
        /// also flagged here. Example: with [F,T,T,F] here, the argument [F,F,T,F] gives true and
        /// [F,F,T,T] gives false at position 3.
        /// </summary>
        public bool ContainsAllTypes(InformationTypesSpecification typesToCheckFor)
        {
            if (typesToCheckFor.TypesContained.Length != TypesContained.Length)
            {
                throw new InformationTypeException("typesToCheckFor is not the same specification as type's specification.");
            }

           var atLeastOneTypeChecked = false;
           var allGood = false;
            for (int i = 0; i < typesToCheckFor.TypesContained.Length; i++)
            {
                if (typesToCheckFor.TypesContained[i])
                    atLeastOneTypeChecked = true;

                if (typesToCheckFor.TypesContained[i] == true && TypesContained[i] != typesToCheckFor.TypesContained[i])
                {
                    return false;
                }
            }

            if (atLeastOneTypeChecked)
                allGood = true;

            return allGood;
        }

        public void GetTypesFromAnotherInstance(InformationTypesSpecification otherInstance, bool overWrite)
        {
            if (otherInstance.TypesContained.Length != TypesContained.Length)
            {
                throw new InformationTypeException("otherInstance is not the same specification as type's specification.");
            }

            for (int i = 0; i < otherInstance.TypesContained.Length; i++)
            {
                if (!overWrite && otherInstance.TypesContained[i])
                {
                    TypesContained[i] = true;
                }
                else
                {
                    TypesContained[i] = otherInstance.TypesContained[i];
                }
            }
        }

        /// <summary>
        /// Returns false for a null array or when none is set. Otherwise it returns true if any
        /// flag is set, so unknown alone counts as having types.
        /// </summary>
        public bool HasTypes()
        {
            if (TypesContained != null)
            {
                if (TypesContained[0])
                    return false;

                for (int i = 0; i < TypesContained.Length; i++)
                {
                    if (TypesContained[i])
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Clears none and sets every position from 1 up that is not ignored, while ignored
        /// positions keep their previous value. Example with four positions and position 2 ignored:
        /// [T,F,F,F] becomes [F,T,F,T]. If every position from 1 up is ignored, none goes back to
        /// true. A null collection ignores nothing, and ignoring position 0 has no effect.
        /// </summary>
        public void SetAllTypesToTrueExcept(ICollection<InformationType> typesToIgnore)
        {
            var indexesToIgnore = new HashSet<int>();
            if (typesToIgnore != null)
            {
                foreach (var type in typesToIgnore)
                {
                    indexesToIgnore.Add(type.IndexPosition);
                }
            }

            var foundSet = false;
            TypesContained[0] = false;
            for (int i = 1; i < TypesContained.Length; i++)
            {
                if (!indexesToIgnore.Contains(i))
                {
                    TypesContained[i] = true;
                    foundSet = true;
                }
            }
            if (!foundSet)
            {
                TypesContained[0] = true;
            }
        }

        /// <summary>
        /// Returns the flags to the constructor's state with only none set, and leaves a null array
        /// alone.
        /// </summary>
        public void ClearTypes()
        {
            if (TypesContained != null && TypesContained.Length > 0)
            {
                TypesContained[0] = true;

                for (int i = 1; i < TypesContained.Length; i++)
                {
                    TypesContained[i] = false;
                }
            }
        }

        /// <summary>
        /// Builds a fresh specification on the same map and copies every flag into it. A null map
        /// makes the constructor throw, which is the case for deserialized instances.
        /// </summary>
        public InformationTypesSpecification Copy()
        {
            var newInfoTypeSpec = new InformationTypesSpecification(infoTypesMap);
            newInfoTypeSpec.GetTypesFromAnotherInstance(this, true);
            return newInfoTypeSpec;
        }
    }
}
