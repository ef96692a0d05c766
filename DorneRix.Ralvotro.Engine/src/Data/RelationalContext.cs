/*
 * One relation of an object as the content search weighs it: the object's name, the relation's
 * context path and whether the relation comes from a topic. Filled by
 * DataManager.GetAllRelationalContextsForObject.
 */
namespace DorneRix.Ralvotro.Engine.Data
{
    /// <summary>
    /// Name and context path of one relation of an object.
    /// </summary>
    public class RelationalContext
    {
        /// <summary>
        /// Name of the object the relation belongs to.
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Context path of the relation.
        /// </summary>
        public string ContextPath
        {
            get;
            set;
        }

        /// <summary>
        /// True when the relation's source is a topic.
        /// </summary>
        public bool IsTopicRelation
        {
            get;
            set;
        }
    }
}
