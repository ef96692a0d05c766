/*
 * Tests of the fuzzy indexes in DorneRix.Ralvotro.SearchMatch, called the way the engine's
 * SearchIndexManager and ScanManager and the program's Main call them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.CommonTypes.SortingAndCompare;
using DorneRix.Ralvotro.SearchMatch;
using DorneRix.Ralvotro.SearchMatch.FullTextSearch.Indexing;
using Xunit;

namespace Ralvotro.Tests.SearchMatch
{
    /// <summary>
    /// Builds each index directly, feeds it a few titles, documents, names or words, and checks
    /// what a search, a save or a read-back returns. No test shares an index with another; only the
    /// type map is shared.
    /// </summary>
    public class SearchMatchTests
    {
        /// <summary>
        /// One map for every index in this class, holding three types with the ids 0, 1 and 2.
        /// </summary>
        static readonly InformationTypesMap Map = NewMap("None", "Unknown", "Item");

        /// <summary>
        /// Each name gets its position as its id: NewMap("None", "Unknown", "Item") maps "None" to
        /// 0, "Unknown" to 1 and "Item" to 2.
        /// </summary>
        static InformationTypesMap NewMap(params string[] names)
        {
            var map = new InformationTypesMap();
            for (int i = 0; i < names.Length; i++)
            {
                map.AddType(new InformationType(names[i], i));
            }
            return map;
        }

        /// <summary>
        /// Each title is added with the instance id i + 1, so the first title is id 1 and the third
        /// is id 3; every value has the domain "1", as the searches in SearchTitles do.
        /// </summary>
        static IndexerMultiInstanceSearchGeneric TitleIndex(params string[] titles)
        {
            var index = new IndexerMultiInstanceSearchGeneric("SearchIndex", () => new InformationTypesSpecification(Map), Map);
            for (int i = 0; i < titles.Length; i++)
            {
                var obj = new InfoValueString { StartOrPreviousValue = titles[i], Domain = "1" };
                index.AddNewLongTextualValue(obj, (uint)(i + 1), false, new InformationTypesSpecification(Map), string.Empty, null,
                    new InformationTypesSpecification(Map), false);
            }
            return index;
        }

        static List<uint> SearchTitles(IndexerMultiInstanceSearchGeneric index, string text)
        {
            var obj = new InfoValueString { StartOrPreviousValue = text, Domain = "1" };
            // The search uses the basic fuzzy type and basic textual relevance; its results are
            // sorted by a ClusterItemEvalsSortComputerScan.
            SearchResultGeneric results = index.SearchForTextualValue(obj, false, null, false, null, null, FuzzySearchType.Basic, -1,
                new RalvotroFuzzyRelevanceType(FuzzyRelevanceTypesBuiltIn.BasicTextual), true, new ClusterItemEvalsSortComputerScan(0, true), null);
            // Flattens the instance ids of the result items in result order, so First() is the id
            // of the best-ranked title.
            return results.ResultItems.SelectMany(r => r.InstanceIdsOfTextualValue).ToList();
        }

        static IndexerFullTextFuzzy ContentIndex()
        {
            // The language reference is built over an empty MemoryStream, so no word relations are
            // read in.
            var index = new IndexerFullTextFuzzy(1, 15, 1, "ContentIndex", () => false, id => { }, new LanguageReferenceEnglish(new MemoryStream()));
            // The engine's default term limit (SearchIndexManager.SetContentIndexSettings).
            index.LimitToTopNTerms = 150;
            return index;
        }

        static IndexItem Doc(uint id, string text)
        {
            // The callback does nothing, and every document is given the same item type; only the
            // id and the text differ.
            return new IndexItem((docId, hasContent, updateModified) => { }) { DocID = id, ItemText = text, IndexItemType = IndexItemTypes.OutlookItem };
        }

        static IndexerFullTextFuzzy Indexed(IndexerFullTextFuzzy index, params string[] texts)
        {
            // The batch is started, filled, ended and the index finalized in this order, as
            // ContentIndexFindsDocumentByFuzzyPhrase does step by step; texts get the ids 1, 2,
            // ... in the order given, so Gardening is 1 and Engineering 2 when passed in that
            // order.
            index.StartBatchAddOnThread(0, 100);
            index.AddBatchItems(texts.Select((text, i) => Doc((uint)(i + 1), text)).ToList(), 0);
            index.EndBatchAddOnThread(0, -1);
            index.FinalizeIndex(false);
            return index;
        }

        const string Gardening = "The gardening club met on Tuesday to plant tomatoes and discuss watering schedules for the summer.";
        const string Engineering = "The engineering team reviewed the quarterly revenue forecast and the hiring budget for next year.";

        [Fact]
        public void TitleIndexFindsTitleByMisspeltWord()
        {
            var index = TitleIndex("Quarterly Budget Report", "Holiday Photos Greece", "Customer Contracts Archive");

            // "Budjet" is misspelt, yet the first result must be id 1, "Quarterly Budget Report".
            Assert.Equal(1u, SearchTitles(index, "Budjet Report").First());
        }

        [Fact]
        public void ContentIndexFindsDocumentByFuzzyPhrase()
        {
            IndexerFullTextFuzzy index = ContentIndex();
            index.StartBatchAddOnThread(0, 100);
            index.AddBatchItems(new List<IndexItem>
            {
                Doc(1, "The gardening club met on Tuesday to plant tomatoes and discuss watering schedules for the summer."),
                Doc(2, "The engineering team reviewed the quarterly revenue forecast and the hiring budget for next year.")
            }, 0);
            index.EndBatchAddOnThread(0, -1);
            index.FinalizeIndex(false);

            // The status must read completed once FinalizeIndex has returned, before any search is
            // made.
            Assert.Equal(IndexStatusTypes.IndexingCompleted, index.IndexStatusType);
            ICollection<FuzzyContentSearchScoredDoc> results = index.SearchFullTextIndex("quartely revenue forcast", -1, 3, true, true, 4100, 1000, 10, true);
            // Three misspelt words of the engineering text must rank document 2 first.
            Assert.Equal(2u, results.First().DocId);
        }

        [Fact]
        public void ContentIndexLeftWithoutTermLimitFindsDocument()
        {
            // An index whose term limit was never set (-1, no limit), fed as a batch is fed.
            IndexerFullTextFuzzy index = Indexed(new IndexerFullTextFuzzy(1, 15, 1, "ContentIndex", () => false, id => { },
                new LanguageReferenceEnglish(new MemoryStream())), Gardening, Engineering);

            // The same fuzzy search as above, run on an index whose LimitToTopNTerms was never
            // set.
            Assert.Equal(2u, index.SearchFullTextIndex("quartely revenue forcast", -1, 3, true, true, 4100, 1000, 10, true).First().DocId);
        }

        [Theory]
        [InlineData("quarterly, revenue")]
        [InlineData("quarterly  revenue")]
        public void ContentSearchScoresWordsAfterCommaAndSpaceOrTwoSpacesAsAfterOneSpace(string searchText)
        {
            IndexerFullTextFuzzy index = Indexed(ContentIndex(), Gardening, Engineering);

            // Only the engineering text holds both words, so Single() holds; the comma or the
            // second space must not change its score from the one-space search.
            Assert.Equal(index.SearchFullTextIndex("quarterly revenue", -1, 3, true, true, 4100, 1000, 10, true).Single().Score,
                index.SearchFullTextIndex(searchText, -1, 3, true, true, 4100, 1000, 10, true).Single().Score);
        }

        [Theory]
        [InlineData(new[] { 18, 52 }, new[] { 48, 51 })]
        [InlineData(new[] { 1, 4, 19, 52 }, new[] { 32, 37, 40, 54 })]
        [InlineData(new[] { 7, 23, 25, 56, 58 }, new[] { 9, 13, 29, 30, 38 })]
        [InlineData(new[] { 5, 13, 21, 29, 37, 45, 53, 61, 92, 104, 112, 120, 128, 136 }, new[] { 1, 9, 17, 25, 33, 41, 49, 57, 90, 100, 108, 116, 124, 132 })]
        public void ContentSearchScoresTwoWordsOnceNearEachOtherAsProximate(int[] harbourAt, int[] lanternAt)
        {
            // Each word stands at the given word positions (from 1); one harbour lies within three words of one lantern.
            string[] filler = { "meadow", "copper", "violin", "summit", "breeze", "candle", "orchard", "pebble" };
            // Position p gets "harbour" if listed in harbourAt, else "lantern" if listed in
            // lanternAt, else filler[p % 8]; with the first data row, 51 is "lantern", 52
            // "harbour" and 53 filler[5], "candle", so only 51 and 52 lie near each other.
            string text = string.Join(" ", Enumerable.Range(1, 140).Select(p => harbourAt.Contains(p) ? "harbour" : lanternAt.Contains(p) ? "lantern" : filler[p % 8])) + ".";
            IndexerFullTextFuzzy index = Indexed(ContentIndex(), text, Gardening);

            // The proximity score of document 1 must be 1.0 however many other, distant harbour
            // and lantern words the text holds, as in the last data row where only 90 and 92 lie
            // within three words.
            Assert.Equal(1.0, index.SearchFullTextIndex("harbour lantern", -1, 3, true, true, 4100, 1000, 10, true).First(r => r.DocId == 1).PrimaryProximityScore);
        }

        [Fact]
        public void ContentSearchWhileFilesAreAddedEnds()
        {
            IndexerFullTextFuzzy index = ContentIndex();
            index.StartBatchAddOnThread(0, 100);
            // The 3000 batch documents give every search below matches before any single file is
            // added.
            index.AddBatchItems(Enumerable.Range(1, 3000).Select(i => Doc((uint)i, "Budget forecast for the harbour office, note " + i)).ToList(), 0);
            index.EndBatchAddOnThread(0, -1);
            index.FinalizeIndex(false);

            // New files come in as the file watcher adds them (ContentItemFeeder.AddContentForSingleFile),
            // while content searches are made as SearchIndexManager.SearchContentIndex makes them.
            Task adding = Task.Run(() =>
            {
                // Ids 3001 to 4000 follow the batch's ids, so no added document reuses an id
                // already in the index.
                for (uint id = 3001; id <= 4000; id++)
                {
                    index.AddItemToIndex(Doc(id, "Budget forecast for the new harbour file"), -1);
                }
            });
            Task searching = Task.Run(() =>
            {
                // Searches go on while the adding runs, and at least five are made even if the
                // adding ends first; each must return matches.
                for (int searches = 0; !adding.IsCompleted || searches < 5; searches++)
                {
                    Assert.NotEmpty(index.SearchFullTextIndex("budget forecast", -1, 3, true, true, 4100, 1000, 10, true));
                }
            });

            // The searching task is waited on first, so a search that never ends fails with this
            // message; a failed assertion inside either task comes out of Wait as an
            // AggregateException.
            Assert.True(searching.Wait(TimeSpan.FromSeconds(90)), "a content search made while files were added did not end");
            Assert.True(adding.Wait(TimeSpan.FromSeconds(90)));
        }

        [Fact]
        public void SenderIndexFindsSimilarAddress()
        {
            var index = new IndexerUniqueValueLookupGeneric("EmailSenderReceiverIndex", Map);
            int addedCount = 0;
            foreach (string sender in new[] { "John Smith <john.smith@example.com>", "Maria Garcia <maria.garcia@example.org>", "Peter Brown <peter@brown.net>" })
            {
                // addedCount is passed by ref, and the check below expects 3 after three distinct
                // senders.
                index.TryAddValueToIndex(new InfoValueString(sender, false), false, null, ref addedCount);
            }
            index.FinalizeIndex(false);

            // A lower-case name with no address must find Maria's full sender line first, with its
            // original casing kept in OriginalTextualValue.
            SearchResultGeneric results = index.SearchForSimilarValues(new InfoValueString("maria garcia", false), 100, 0.33, 20);

            Assert.Equal(3, addedCount);
            Assert.Contains("Maria", results.ResultItems.First().OriginalTextualValue);
        }

        [Fact]
        public void PeopleNamesIndexFindsSimilarFirstAndLastNames()
        {
            var index = new IndexerSearchPeopleNames("PeopleNamesSearchIndex");
            index.AddMostRelevantPersonToIndex(new InfoValueString("Katherine", true), new InfoValueString("Johnson", true), null, null);
            index.AddMostRelevantPersonToIndex(new InfoValueString("Robert", true), new InfoValueString("Miller", true), null, null);

            // The third argument of Assert.Equal ignores case, so only the name found is compared,
            // not how the index cases it.
            Assert.Equal("Katherine", index.FindSimilarFirstNames(new InfoValueString("Catherine", true), null, true).First().NameFound, true);
            Assert.Equal("Miller", index.FindSimilarLastNames(new InfoValueString("Muller", true), null, true).First().NameFound, true);
        }

        [Fact]
        public void UserLanguageReferenceSerializesAndReadsBack()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "WordRelationsUser.akn");
            using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                var langRef = new LanguageReferenceGeneric(stream, "User", "User", new GeoLinguisticCulture(), false);
                langRef.AddWordWithRelations("Automobile", new List<string> { "Car", "Vehicle" }, null);
                // SerializeReferenceSet reports success as a result whose Exception is null.
                Assert.Null(langRef.SerializeReferenceSet(stream, DateTime.Now.ToString()).Exception);
            }

            LanguageReferenceGeneric readBack;
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                readBack = new LanguageReferenceGeneric(stream, "User", "User", new GeoLinguisticCulture(), false);
            }
            File.Delete(path);

            // Three words: "Automobile" and its two relations, "Car" and "Vehicle".
            Assert.Equal(3, readBack.TotalWords);
            Assert.Equal(2, readBack.GetRelationsForWord("automobile").RelatedWords.Count);
            // A misspelt upper-case query still returns the word as it was added, "Automobile".
            Assert.Equal("Automobile", readBack.GetWordOrSimilarWords("AUTOMOBIL", false, false).First().Word);
        }

        [Fact]
        public void UserLanguageReferenceLeftUnfinishedBySaveStartsEmpty()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "WordRelationsUser.akn");
            using (var stream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
            {
                var langRef = new LanguageReferenceGeneric(stream, "User", "User", new GeoLinguisticCulture(), false);
                langRef.AddWordWithRelations("Automobile", new List<string> { "Car", "Vehicle" }, null);
                langRef.SerializeReferenceSet(stream, DateTime.Now.ToString());
                // The first byte as a save that stopped before its last step leaves it.
                stream.Position = 0;
                // The saved file is kept whole except its first byte, which is set to 0.
                stream.WriteByte(0);
            }

            LanguageReferenceGeneric readBack;
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                readBack = new LanguageReferenceGeneric(stream, "User", "User", new GeoLinguisticCulture(), false);
            }
            File.Delete(path);

            // The set read from that file starts empty: the word saved before is gone.
            Assert.Null(readBack.GetRelationsForWord("automobile"));
            readBack.AddWordWithRelations("Automobile", new List<string> { "Car" }, null);
            // Adding the word again gives just the one new relation, with nothing merged from the
            // earlier save.
            Assert.Single(readBack.GetRelationsForWord("automobile").RelatedWords);
        }

        [Fact]
        public void UserLanguageReferenceSavesToTheStreamItWasReadFrom()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "WordRelationsUser.akn");
            using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                var langRef = new LanguageReferenceGeneric(stream, "User", "User", new GeoLinguisticCulture(), false);
                langRef.AddWordWithRelations("Automobile", new List<string> { "Car", "Vehicle" }, null);
                langRef.SerializeReferenceSet(stream, DateTime.Now.ToString());
            }
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.Read))
            {
                var langRef = new LanguageReferenceGeneric(stream, "User", "User", new GeoLinguisticCulture(), false);
                langRef.AddWordWithRelations("Bicycle", new List<string> { "Bike" }, null);
                // No stream given: the one the set was read from.
                Assert.Null(langRef.SerializeReferenceSet(null, DateTime.Now.ToString()).Exception);
            }

            LanguageReferenceGeneric readBack;
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                readBack = new LanguageReferenceGeneric(stream, "User", "User", new GeoLinguisticCulture(), false);
            }
            File.Delete(path);

            // Both the word from the first save and the one added after reading are read back with
            // their relations.
            Assert.Equal(2, readBack.GetRelationsForWord("automobile").RelatedWords.Count);
            Assert.Single(readBack.GetRelationsForWord("bicycle").RelatedWords);
        }

        [Fact]
        public void TitleEndingInASpaceIsNotFoundOnceDeleted()
        {
            IndexerMultiInstanceSearchGeneric index = TitleIndex("Quarterly Budget Report ", "Holiday Photos Greece");

            // Deleted as SearchIndexManager.DeleteObjectFromSearchIndex does, with the name as the item has it.
            index.DeleteIdFromInstanceIdList(new InfoValueString { StartOrPreviousValue = "Quarterly Budget Report ", Domain = "1" }, false, 1, null);

            // The title is deleted under its name with the trailing space, and a search without
            // the space must no longer return id 1.
            Assert.DoesNotContain(1u, SearchTitles(index, "Quarterly Budget Report"));
        }

        [Fact]
        public void IndexReadBackFromStreamAnswersTheSameSearch()
        {
            IndexerMultiInstanceSearchGeneric index = TitleIndex("Quarterly Budget Report", "Holiday Photos Greece", "Customer Contracts Archive");
            var saved = new MemoryStream();
            index.SerializeToStream(saved, DateTime.Now.ToString());

            var loaded = new IndexerMultiInstanceSearchGeneric("SearchIndex", () => new InformationTypesSpecification(Map), Map);
            var copy = new MemoryStream();
            // The loaded index reads from a copy of the saved bytes, so it never shares a stream
            // with the index that wrote them.
            saved.WriteTo(copy);
            Assert.True(loaded.DeserializeFromStream(copy, null));
            // The status is set to completed by hand after the read, and the searches below run on
            // the loaded index in that state.
            loaded.StatusOfIndexes = StatusOfIndex.IndexingCompleted;

            // The loaded index must return the same ids in the same order as the index it was
            // saved from, and "Holliday Fotos" must rank id 2 first.
            Assert.Equal(SearchTitles(index, "Holliday Fotos"), SearchTitles(loaded, "Holliday Fotos"));
            Assert.Equal(2u, SearchTitles(loaded, "Holliday Fotos").First());
        }

        [Fact]
        public void EmptyDocumentIsRefusedByContentIndex()
        {
            IndexerFullTextFuzzy index = ContentIndex();
            index.StartBatchAddOnThread(0, 100);

            // Assert.Throws matches the exact type, so AddBatchItems must throw a plain Exception,
            // not a subclass, for a document with empty text.
            Exception error = Assert.Throws<Exception>(() => index.AddBatchItems(new List<IndexItem> { Doc(1, string.Empty) }, 0));
            Assert.Equal("Empty documents cannot be added to the index!", error.Message);
        }
    }
}
