/*
 * Tests the saved searches: ELOSearchQuery cloning, lookups by name that ignore case, and
 * ELOQueryPackage round trips through a file, a stream and the repository. In the repository
 * tests, ELOIXWrapper keeps documents as numbered version files in the test folder, and saving
 * again adds a new version. The helpers build queries with a mask, a where clause, an insert date,
 * a user id list and one meta filter. The last test covers the special user ids -1 and -2.
 */
using System;
using System.IO;
using System.Linq;
using Sysworx.Runtime.Wrappers.ELOIndexServerBS;
using Xunit;

namespace ECMCommander.Configuration.Tests
{
    /// <summary>
    /// Saved searches and query packages, in local files and in the repository.
    /// </summary>
    public class QueryPackageTests : TempFolderTest
    {
        private static ELOSearchQuery NewQuery(string name)
        {
            // The constructor argument becomes the query's MaskName.
            ELOSearchQuery query = new ELOSearchQuery("Invoice") { Name = name, SqlWhere = "amount > 100", InsertDate1 = new DateTime(2026, 1, 2), UserIDList = new[] { 3, 4 } };
            query.MetaFilters.Add(new ELOMetaFilter { GroupName = "AMOUNT", Caption = "Amount", Type = FieldType.Number, Width = 80 });
            return query;
        }

        private static ELOQueryPackage NewPackage(params string[] queryNames)
        {
            ELOQueryPackage package = new ELOQueryPackage();
            foreach (string name in queryNames)
            {
                package.SearchQueries.Add(NewQuery(name));
            }
            return package;
        }

        private static string[] QueryNames(ELOQueryPackage package)
        {
            return package.SearchQueries.Select(q => q.Name).ToArray();
        }

        [Fact]
        public void CloneIsADeepCopyAndLookupsIgnoreCase()
        {
            ELOSearchQueryCollection queries = new ELOSearchQueryCollection();
            queries.Add(NewQuery("Open invoices"));
            // Finding the query by its name in capitals shows that GetByName ignores case.
            ELOSearchQuery original = queries.GetByName("OPEN INVOICES");
            Assert.NotNull(original);
            Assert.Null(queries.GetByName("Closed"));

            ELOSearchQuery copy = original.Clone();
            Assert.Equal("Invoice", copy.MaskName);
            Assert.Equal(new DateTime(2026, 1, 2), copy.InsertDate1);
            Assert.Null(copy.ExternalDate1);
            Assert.Equal(80, copy.MetaFilters.GetByGroupName("amount").Width);
            Assert.Null(copy.MetaFilters.GetByGroupName("date"));

            // Changing the copy's meta filter and user id array leaves the original unchanged, so
            // Clone copies both deeply.
            copy.MetaFilters.GetByGroupName("amount").Width = 10;
            copy.UserIDList[0] = 9;
            Assert.Equal(80, original.MetaFilters[0].Width);
            Assert.Equal(new[] { 3, 4 }, original.UserIDList);
        }

        [Fact]
        public void LocalPackageSurvivesSaveAndLoad()
        {
            ELOQueryPackage package = new ELOQueryPackage(TempFile("queries.xml"));
            package.SearchQueries.Add(NewQuery("Open invoices"));
            // Setting IsDirty to true raises the event once, and the Save that clears the flag
            // raises it again, which makes two.
            int changes = 0;
            package.IsDirtyChanged += (sender, e) => changes++;
            package.IsDirty = true;
            package.Save();
            Assert.False(package.IsDirty);
            Assert.Equal(2, changes);

            ELOQueryPackage loaded = ELOQueryPackage.Load(TempFile("queries.xml"));
            Assert.Equal(TempFile("queries.xml"), loaded.FileName);
            Assert.Equal(FieldType.Number, loaded.SearchQueries.GetByName("Open invoices").MetaFilters[0].Type);

            loaded.SearchQueries.Add(NewQuery("Second"));
            using (MemoryStream stream = new MemoryStream())
            {
                // The stream round trip keeps the queries in the order they were added.
                loaded.Save(stream);
                stream.Position = 0;
                Assert.Equal(new[] { "Open invoices", "Second" }, QueryNames(ELOQueryPackage.Load(stream)));
            }
        }

        [Fact]
        public void RepositoryPackageSurvivesSaveAndLoad()
        {
            ELOIXWrapper wrapper = new ELOIXWrapper(m_folder, 1);
            // The package goes to user 42 under the name "invoices"; loading user 42 without a
            // name finds nothing, because that is a different document.
            NewPackage("Open invoices", "Contracts").SaveToRepository(wrapper, 42, "invoices");

            ELOQueryPackage loaded = ELOQueryPackage.LoadFromRepository(wrapper, 42, "invoices");

            Assert.Equal(new[] { "Open invoices", "Contracts" }, QueryNames(loaded));
            Assert.Equal("amount > 100", loaded.SearchQueries[1].SqlWhere);
            Assert.Empty(ELOQueryPackage.LoadFromRepository(wrapper, 42).SearchQueries);
        }

        [Fact]
        public void PackageNotYetStoredLoadsEmptyAndItsSavesStoreNewVersions()
        {
            ELOIXWrapper wrapper = new ELOIXWrapper(m_folder, 1);
            // A package that is not yet in the repository loads empty, with the name plus ".xml"
            // as its FileName.
            ELOQueryPackage package = ELOQueryPackage.LoadFromRepository(wrapper, 5, "team");
            Assert.Empty(package.SearchQueries);
            // Save on a package loaded from the repository stores it back there instead of writing
            // a local file.
            Assert.Equal("team.xml", package.FileName);

            package.SearchQueries.Add(NewQuery("First"));
            package.Save();
            ELOQueryPackage loaded = ELOQueryPackage.LoadFromRepository(wrapper, 5, "team");
            Assert.Equal(new[] { "First" }, QueryNames(loaded));

            loaded.SearchQueries.Add(NewQuery("Second"));
            // The second save stores a new version, and loading reads the one with the highest
            // version number.
            loaded.Save();
            Assert.Equal(new[] { "First", "Second" }, QueryNames(ELOQueryPackage.LoadFromRepository(wrapper, 5, "team")));
        }

        [Fact]
        public void UserMinusOneIsTheActiveUserAndMinusTwoTheGlobalFolder()
        {
            // Both wrappers share one folder but have different active users, 7 and 8.
            ELOIXWrapper anna = new ELOIXWrapper(m_folder, 7);
            ELOIXWrapper ben = new ELOIXWrapper(m_folder, 8);
            NewPackage("Anna's").SaveToRepository(anna, -1);
            NewPackage("Everyone's").SaveToRepository(anna, -2);

            // User id -1 saved the package for the active user 7, so another user can load it by
            // giving 7 explicitly.
            Assert.Equal(new[] { "Anna's" }, QueryNames(ELOQueryPackage.LoadFromRepository(ben, 7)));
            Assert.Equal(new[] { "Anna's" }, QueryNames(ELOQueryPackage.LoadFromRepository(anna)));
            // Without a user id the active user is used, and user 8 has no package.
            Assert.Empty(ELOQueryPackage.LoadFromRepository(ben).SearchQueries);
            // User id -2 is the shared global folder, which any user can load.
            Assert.Equal(new[] { "Everyone's" }, QueryNames(ELOQueryPackage.LoadFromRepository(ben, -2)));
        }
    }
}
