using RSG;
using FendaDex.CloudSave;
using FendaDex.SaveArchive;

namespace Valroren
{
	public partial class ValrorenGameSaveContentProvider
	{
		/// <summary>
		/// The game has no conflict popup, so the newer save wins without asking (the local one
		/// when both are as new).
		/// </summary>
		public Promise<CloudSaveConflictResult> ResolveSaveConflict(ISaveFileHeader local, ISaveFileHeader remote)
		{
			var solution = remote != null && (local == null || remote.UtcTimestamp > local.UtcTimestamp)
				? CloudSaveConflictSolution.Remote
				: CloudSaveConflictSolution.Local;

			var promise = new Promise<CloudSaveConflictResult>();
			promise.Resolve(new CloudSaveConflictResult(solution, false));
			return promise;
		}
	}
}
