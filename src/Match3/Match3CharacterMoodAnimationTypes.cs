namespace Match3
{
    /// <summary>
    /// The concierge's moods at the level's end, one animation each.
    /// </summary>
    public enum Match3CharacterMoodAnimationTypes
    {
        OutOfMoves,
        GameOver,
        SuggestionBooster,
        GoalsCompleted,
        PostBonus
    }
}
