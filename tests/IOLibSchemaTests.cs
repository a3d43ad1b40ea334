/*
 * Loads the PLU table schema through LibConfig and switches PLU fields on by code. All writes go
 * to a temporary copy of the shipped file, so the original is left unchanged. Dispose deletes that
 * copy after each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using Zaldetor;

namespace Tests
{
    public class IOLibSchemaTests : IDisposable
    {
        readonly string copy = Path.Combine(Path.GetTempPath(), "iolib-" + Guid.NewGuid().ToString("N") + ".ini");

        public void Dispose() { File.Delete(copy); }

        [Fact]
        public void LoadsTheShippedSchemaAndSwitchesFieldsByCode()
        {
            // A null path loads the shipped schema, and ConfigPath then names that file so it can
            // be copied.
            var config = new LibConfig(null);
            Assert.Equal(75, config.GetTableSchema(0).Count);
            Assert.Equal("Unitprice", config.GetFieldInfo(6).strName);

            File.Copy(config.ConfigPath, copy);
            // Loading the copy first makes the writes below go to it, not to the shipped file.
            Assert.Equal(1, config.LoadConfigFile(copy));
            Assert.Equal(1, config.SetPluFieldUse(new List<int> { 6, 101 }));
            config.GetPluFieldUse(out List<int> used);
            used.Sort();
            // Asking for 6 and 101 comes back with 1, 2 and 4 as well.
            Assert.Equal(new List<int> { 1, 2, 4, 6, 101 }, used);

            // A second LibConfig reading the copy sees the same set, so the change was written to
            // the file.
            var reread = new LibConfig(copy);
            reread.GetPluFieldUse(out List<int> stored);
            stored.Sort();
            Assert.Equal(used, stored);
        }

        [Fact]
        public void SchemaWithASingleFieldIsNotLoaded()
        {
            File.WriteAllText(copy, "[FILE_INFO]\nKEY_LIST=PLU\nMODEL_LIST=ALL\n[PLU_ALL]\nPLU_ITEM_COUNT=1\nPLU_FIELD1_CODE=6\nPLU_FIELD1_LEVEL=2\n");
            var config = new LibConfig(copy);
            // A schema with one field is refused, yet the constructor's load still leaves that
            // field, code 6, in table 0.
            Assert.Equal(0, config.LoadConfigFile(copy));
            Assert.Equal(new[] { 6 }, config.GetTableSchema(0).Keys);
        }
    }
}
