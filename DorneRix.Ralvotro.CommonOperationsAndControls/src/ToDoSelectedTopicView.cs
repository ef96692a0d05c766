/*
 * Holds the to-do topic filter as two linked fields: assigning a non-null topic clears the
 * all-topics flag, and setting the flag true clears the topic.
 */
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public class ToDoSelectedTopicView
    {
        private bool showingAllTopics = true;
        private InfoObjectRalvotro selectedTopic;

        public InfoObjectRalvotro SelectedTopic
        {
            get { return selectedTopic; }
            set
            {
                selectedTopic = value;
                // Assigning null leaves the flag unchanged, so it can be false with no topic
                // selected.
                if(selectedTopic != null)
                {
                    showingAllTopics = false;
                }
            }
        }

        public bool ShowingAllTopics
        {
            get { return showingAllTopics; }
            set { 
                showingAllTopics = value;
                if(showingAllTopics)
                {
                    selectedTopic = null;   
                }
            }
        }
    }
}
