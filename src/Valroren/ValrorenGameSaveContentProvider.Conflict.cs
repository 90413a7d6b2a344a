using RSG;
using FendaDex.CloudSave;
using FendaDex.SaveArchive;

namespace Valroren
{
	public partial class ValrorenGameSaveContentProvider
	{
		/// <summary>
		/// The game has no screen to ask the player, so the newer save wins: the remote one when
		/// it was taken later than the local one, else the local one. The choice is not the
		/// player's.
		/// </summary>
		public Promise<CloudSaveConflictResult> ResolveSaveConflict(ISaveFileHeader local, ISaveFileHeader remote)
		{
			var solution = CloudSaveConflictSolution.Local;
			if (remote != null && (local == null || remote.UtcTimestamp > local.UtcTimestamp))
			{
				solution = CloudSaveConflictSolution.Remote;
			}

			var result = new Promise<CloudSaveConflictResult>();
			result.Resolve(new CloudSaveConflictResult(solution, false));
			return result;
		}
	}
}
