namespace CityBuilding.Narrative
{
    /// <summary>
    /// Narrative dialogs of the map. WillPlay is true while a dialog is about to play or playing.
    /// </summary>
    public class DialogManager : TPSingleton<DialogManager>
    {
        public bool WillPlay { get; set; }
    }
}
