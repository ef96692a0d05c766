namespace DorneRix.Ralvotro.Engine.Data
{
    /// <summary>
    /// Holds a relation id and a flag on how the result was set.
    /// </summary>
    public class AddUniqueRelationResult
    {
        /// <summary>
        /// Id of the relation a unique add produced.
        /// </summary>
        public uint RelationId
        {
            get;
            set;
        }


        /// <summary>
        /// True when the relation came from deserialized data.
        /// </summary>
        public bool IsDeserializedRelation
        {
            get;
            set;
        }
    }
}
