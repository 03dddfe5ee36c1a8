/*
 * Request body of a list of identifiers; the list passed in is kept as it is, not copied.
 */
using System.Collections.Generic;

namespace TorvaRa.Networking.UserIdentification
{
	public class MKRequestUserIdLink : MKRequestBody
	{
		public List<MKIdentifier> identifiers;

		public MKRequestUserIdLink(List<MKIdentifier> identifiers)
		{
			this.identifiers = identifiers;
		}
	}
}
