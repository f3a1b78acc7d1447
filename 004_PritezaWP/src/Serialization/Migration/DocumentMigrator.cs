/*
 * Base for one migration step that converts a serialized document from one format GUID to the
 * next.
 */
using System;

namespace Priteza.WP.Serialization.Migration {
    public abstract class DocumentMigrator {
        public abstract Guid InputDocumentGuid { get; }
        public abstract Guid OutputDocumentGuid { get; }
        public abstract MigrationResult Migrate(Byte[] content);
    }
}
