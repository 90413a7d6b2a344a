/*
 * Save manager part that reports an empty game-information string and an empty sequence of file
 * paths, so it lists no files for saving.
 */
using System.Collections.Generic;
using System.Linq;
using RSG;
using FendaDex;
using FendaDex.CloudSave;
using FendaDex.SaveArchive;

namespace Valroren{
	public partial class ValrorenGameSaveContentProvider : IGameSaveManager 
	{
		public string GetGameInformation()
		{
			return string.Empty;
		}

		public IEnumerable<string> GetFilesPathsToSave()
		{
			return Enumerable.Empty<string>();
		}
	}
}
