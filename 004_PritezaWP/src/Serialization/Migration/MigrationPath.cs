/*
 * Runs a prepared chain of migrators over a document, feeding each step's output bytes into the
 * next and returning the final bytes.
 */
namespace Priteza.WP.Serialization.Migration {
    public class MigrationPath {
        private readonly DocumentMigrator[] _migrators;
        private readonly byte[] _currentDocument;

        public MigrationPath(byte[] currentDocument, DocumentMigrator[] migrators) {
            _migrators = migrators;
            _currentDocument = currentDocument;
        }

        public byte[] ExecutePath() {
            if (_migrators.Length == 0) {
                // With no steps the same array instance is returned, not a copy.
                return _currentDocument;
            }
            var tempData = _currentDocument;
            foreach (DocumentMigrator migrator in _migrators) {
                // Only Content is carried forward; the step's MigratedGuid is not checked.
                var result = migrator.Migrate(tempData);
                tempData = result.Content;
            }
            return tempData;
        }
    }
}
