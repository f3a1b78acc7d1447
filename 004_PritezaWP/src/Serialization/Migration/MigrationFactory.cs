/*
 * Builds the ordered chain of migrators that brings a saved document from its stored format up
 * through each newer format it can reach. A static registry lists the migrators, and type
 * initialization fails if any concrete DocumentMigrator in the assembly is missing from it.
 * CreateMigrationPath reads the document's format GUID, follows each migrator's output GUID to the
 * next matching input, and hands the chain to MigrationPath to run.
 */
using System.Reflection;
using Priteza.WP.Serialization.Migration.Migrators;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using Priteza.WP.Shared.WebProtocol;
using Newtonsoft.Json.Linq;

namespace Priteza.WP.Serialization.Migration {

    public class MigrationFactory {
        private static readonly List<DocumentMigrator> AvailableMigrators;

        static MigrationFactory() {
            AvailableMigrators = new List<DocumentMigrator>();

            AvailableMigrators.Add(new V100_V110());
            AvailableMigrators.Add(new V110_V200());
            AvailableMigrators.Add(new V200_V210());
            AvailableMigrators.Add(new V210_V220());

            // Any unregistered subclass throws here, which surfaces as a
            // TypeInitializationException on the first use of MigrationFactory.
            var validTypes = Assembly.GetAssembly(typeof(DocumentMigrator)).GetTypes();
            IEnumerable<Type> migratorTypes = validTypes.Where(t => t.IsSubclassOf(typeof(DocumentMigrator)) && !t.IsAbstract);
            IEnumerable<Type> registeredMigrators = AvailableMigrators.Select(t => t.GetType());
            Type[] unregisteredMigrators = migratorTypes.Where(t => !registeredMigrators.Contains(t)).ToArray();
            if(unregisteredMigrators.Any()) {
                throw new Exception("Not registered migrators: " + string.Join(", ", unregisteredMigrators.Select(t => t.Name).ToArray()));
            }
        }

        public MigrationPath CreateMigrationPath(byte[] currentDocument) {
            Guid migrationGuid;
            var ms = new MemoryStream(currentDocument);
            // Zipped documents hold the raw format GUID bytes in package.data; non-zip documents
            // are compressed JSON text carrying a "format_id" string.
            if(ZipFile.IsZipFile(ms)) {
                var file = new ZipFile(ms);
                var entry = file.GetEntry("package.data");
                var guidData = new byte[entry.Size];
                if(entry.IsFile) {
                    ICSharpCode.SharpZipLib.Core.StreamUtils.ReadFully(file.GetInputStream(entry), guidData);
                }

                // The byte-array Guid constructor needs exactly 16 bytes, so an entry of any other
                // size throws.
                migrationGuid = new Guid(guidData);
            } else {
                string s = StringCompressor.Decompress(currentDocument);
                var o = JObject.Parse(s);
                migrationGuid = new Guid((string)o["format_id"]);
            }

            var migrationSteps = new List<DocumentMigrator>();
            // Example: a document in V100_V110's input format matches it, the tracked GUID becomes
            // that migrator's output, which then matches V110_V200, and so on through all four; an
            // unknown GUID gives an empty chain.
            foreach(DocumentMigrator migrator in AvailableMigrators) {
                if(migrator.InputDocumentGuid == migrationGuid) {
                    migrationSteps.Add(migrator);
                    migrationGuid = migrator.OutputDocumentGuid;
                }
            }
            return new MigrationPath(currentDocument, migrationSteps.ToArray());
        }
    }
}
