/*
 * Holds which cloud save conflict solution was chosen and a flag, set by the constructor's caller,
 * telling whether the user made that choice.
 */
namespace FendaDex.CloudSave
{
    public struct CloudSaveConflictResult
    {
        public readonly CloudSaveConflictSolution Solution;
        public readonly bool SolutionByUser;

        public CloudSaveConflictResult(CloudSaveConflictSolution solution, bool solutionByUser)
        {
            Solution = solution;
            SolutionByUser = solutionByUser;
        }
    }
}
