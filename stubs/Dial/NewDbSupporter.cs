// Stand-in for the outside NewDatabaseSupport library, which hands an article to the host
// lighting-design program. The host program is not rebuilt: a send is written as a trace line.

using System.Diagnostics;

namespace NewDatabaseSupport
{
    public class NewDbSupporter
    {
        private readonly string _catalogue;
        private readonly string _profile;

        /// <param name="catalogue">Path of the catalogue database</param>
        /// <param name="option">Kept for the call's form; the stand-in does not use it</param>
        /// <param name="profile">Profile name of the catalogue in the host program</param>
        public NewDbSupporter(string catalogue, string option, string profile)
        {
            _catalogue = catalogue;
            _profile = profile;
        }

        public void SendSelectedArticleToDialux(int articleNodeId, int languageId, bool activate)
        {
            Trace.WriteLine(string.Format("Send article {0} in language {1} of {2} ({3}) to the host program", articleNodeId, languageId, _catalogue, _profile));
        }
    }
}
