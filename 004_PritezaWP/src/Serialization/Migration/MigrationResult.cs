/*
 * Pairs the bytes produced by one migration step with the format GUID they are now in.
 */
using System;

namespace Priteza.WP.Serialization.Migration {

    public class MigrationResult {        
        public readonly Byte[] Content;
        public readonly Guid MigratedGuid;

        public MigrationResult(Guid migratedGuid, Byte[] content) {
            Content = content;
            MigratedGuid = migratedGuid;
        }
    }
}
