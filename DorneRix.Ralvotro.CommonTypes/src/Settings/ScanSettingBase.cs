/*
 * Common fields for every scan setting, all serialized as data members. The constructor sets the
 * item type and turns Enabled on, leaving MaxNumItems at 0, Title null and Locked false.
 */
namespace DorneRix.Ralvotro.CommonTypes.Settings
{
    [System.Runtime.Serialization.DataContractAttribute()]
    public class ScanSettingBase
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ScanItemTypes ItemType { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Title { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int MaxNumItems { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Enabled { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Locked { get; set; }
        
        public ScanSettingBase(ScanItemTypes setItemType)
        {
            this.Enabled = true; // Turn on by default.

            this.ItemType = setItemType;
        }
    }
}
