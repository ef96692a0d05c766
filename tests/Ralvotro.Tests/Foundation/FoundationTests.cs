// CommonTypes, CommonAnalytics and Transformers - string similarity, normalizers, hashing and
// an information-type specification over an empty map, the type a numeric value is stored as, and the layout of a
// content filter's chunk.
using System;
using System.Runtime.InteropServices;
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.CommonAnalytics.Compare;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Transformers;
using DorneRix.Transformers.Normalizers;
using Xunit;

namespace Ralvotro.Tests.Foundation
{
    public partial class FoundationTests
    {
        [Fact]
        public void SearchFilterReceivedByServiceCopies()
        {
            // A client's filter reaches the service through the data contract serializer, which
            // does not carry the types map; the search copies it before setting its own types.
            InformationTypesMap map = DorneRix.Ralvotro.WCFSharedContracts.GlobalsAkin.InfoTypesMap;
            InformationType word = DorneRix.Ralvotro.WCFSharedContracts.GlobalsAkin.Word;
            InformationType topicOnly = DorneRix.Ralvotro.WCFSharedContracts.GlobalsAkin.TopicOnly;
            var filter = new SearchFilter(new InformationTypesSpecification(map), "DOCX", map);
            filter.TypesToFilter.SetType(word);
            var serializer = new System.Runtime.Serialization.DataContractSerializer(typeof(SearchFilter));
            var stream = new System.IO.MemoryStream();
            serializer.WriteObject(stream, filter);
            stream.Position = 0;
            var received = (SearchFilter)serializer.ReadObject(stream);

            SearchFilter copy = received.Copy();
            copy.TypesToFilter.SetType(topicOnly);

            Assert.Equal("DOCX", copy.FileExtensionFilters);
            Assert.True(copy.TypesToFilter.GetIsType(word) && copy.TypesToFilter.GetIsType(topicOnly));
            Assert.False(received.TypesToFilter.GetIsType(topicOnly));
        }

        static double Similarity(string source, string target)
        {
            // As DataManager compares a topic folder path with an item's parent folder.
            var compareRef = new CompareReferenceSetAttributeValueString(true);
            compareRef.Clear();
            compareRef.Source.StartOrPreviousValue = source;
            compareRef.Target.StartOrPreviousValue = target;
            return RalvotroStringComparer.GetGenericStringSimilarity(compareRef).Similarity;
        }

        [Fact]
        public void StringSimilarityRanksCloseTextHigher()
        {
            double same = Similarity("PROJECT PLANS", "PROJECT PLANS");
            double close = Similarity("PROJECT PLANS", "PROJECT PLAN");
            double far = Similarity("PROJECT PLANS", "HOLIDAY PHOTOS");

            Assert.True(same > close && close > far, same + " " + close + " " + far);
            Assert.True(close > 0.5 && far < 0.5);
        }

        [Fact]
        public void NormalizeProcessUpperCasesValue()
        {
            var process = new NormalizeProcess(null);
            process.ChildOperations.Add(new NormalizerCaseUpperStringAttributeValue(process));
            var value = new InfoValueString("Ann Lee", true);

            process.RunOperation(value);

            Assert.Equal("ANN LEE", value.CurrentValue);
            Assert.Equal("Ann Lee", value.StartOrPreviousValue);
            Assert.Equal("Report Draft.docx", StringNormalization.NormalizeToTitleCaseLongString("report draft.DOCX"));
        }

        [Fact]
        public void ValueHasherHashesWordAndDomain()
        {
            var word = new WordWithRelations("PLAN");
            ValueHasher hasher = Globals.ValueHasherGeneric;

            Assert.Equal(hasher.GetHashAsIntUnicode("PLAN", string.Empty), word.WordHash);
            Assert.NotEqual(word.WordHash, hasher.GetHashAsIntUnicode("PLAN", "1"));
            Assert.NotEqual(word.WordHash, hasher.GetHashAsIntUnicode("PLANS", string.Empty));
        }

        [Fact]
        public void EmptyTypesMapIsRefused()
        {
            Assert.Throws<InformationTypeException>(() => new InformationTypesSpecification(new InformationTypesMap()));
        }

        [Fact]
        public void AppendedNumberIsReadAfterTheLastUnderscore()
        {
            // As the rename to a common name reads the numbers of the files already there.
            Assert.Equal("0000004", StringParsing.ParseAppendedNumericFromFileName("Project_Report_0000004.docx"));
            Assert.Equal("0000002", StringParsing.ParseAppendedNumericFromFileName("v1.2_0000002.txt"));
        }

        [Fact]
        public void KeyWordsEndingInADelimiterGiveCleanTokens()
        {
            // As a scan merges an item's keywords: stored keywords, ",", then the item's (here none).
            Assert.Equal("budget, plan", StringTransformation.DeduplicateAndSortKeyWordsText("plan, budget" + "," + string.Empty));
        }

        [Fact]
        public void NumericValueKeepsDigitsAFloatCannotHold()
        {
            // As a numeric sum of attribute records is stored: 2.5 fits a float, 1234.5678 has a digit too many for one.
            Assert.IsType<InfoValueFloat>(EntityRecord.GetBestNumericAttributeValueTypeForValue(2.5m));
            Assert.Equal(1234.5678m, Convert.ToDecimal(EntityRecord.GetBestNumericAttributeValueTypeForValue(1234.5678m).CurrentValue));
        }

        [Fact]
        public void FilterChunkReadsThePropertyIdTheFilterWrote()
        {
            // As GetChunk hands FileFilterReader a chunk in the native layout: four 32-bit fields, the attribute's
            // Guid and kind, its identifier (or name pointer) at the pointer's alignment, then three 32-bit fields.
            int size = IntPtr.Size == 8 ? 64 : 52;
            IntPtr native = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.Copy(new byte[size], 0, native, size);
                Marshal.WriteInt32(native, 32, 1);                   // PRSPEC_PROPID
                Marshal.WriteInt32(native, 32 + IntPtr.Size, 19);    // PID_STG_CONTENTS
                Marshal.WriteInt32(native, 32 + 2 * IntPtr.Size, 7); // idChunkSource
                var chunk = (STAT_CHUNK)Marshal.PtrToStructure(native, typeof(STAT_CHUNK));

                Assert.Equal(19, chunk.attribute.psProperty.union.propid);
                Assert.Equal(7, chunk.idChunkSource);
                Assert.Equal(size, Marshal.SizeOf(typeof(STAT_CHUNK)));
            }
            finally
            {
                Marshal.FreeHGlobal(native);
            }
        }
    }
}
