namespace DorneRix.Akin.CommonTypes
{
    public abstract class EntityDefinitionPart
    {
        private string concatenationInsertString = " ";
        
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        
        /// <summary>
        /// The string that is inserted when concatenating values - when a record has child records each record value is concatenated
        /// </summary>
        public string ConcatenationInsertString
        {
            get { return this.concatenationInsertString; }
            set { this.concatenationInsertString = value; }
        }
    }
}
