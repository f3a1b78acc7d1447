/*
 * Plain data holder for a saved document: format version, name, author, unique id and room.
 */
using System;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Serialization
{
	public class Document
	{
		public Version FormatVersion { get; set; }
		public string DocumentName { get; set; }
		public string AuthorName { get; set; }
		public Guid DocumentGuid { get; set; }
		public Room Room { get; set; }
	}
}
