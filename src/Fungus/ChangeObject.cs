/*
 * Fungus command that, on entering, asks the MapManager singleton to switch the map object named
 * by UniqueId to StateId, with effects controlled by PlayFx. Continue is passed as the completion
 * callback, so the flowchart advances only when MapManager calls it.
 */
using Valroren.CityBuilding;
using Valroren.CityBuilding.ScreenFlow;
using UnityEngine;


namespace Fungus
{
    [CommandInfo("Narrative",
                 "Change map object",
                 "Change sprite of map object",
                 0)]
    [AddComponentMenu("")]
    public class ChangeObject : Command
    {

        [SerializeField] public string _objHash;
        [SerializeField] public int _stateCode;

        [SerializeField] public string UniqueId;
        [SerializeField] public string StateId;
        [SerializeField] private bool PlayFx = true;

        private readonly string defaultDescription = "Change {0} to state {1}";
        private readonly string noDialogManagerFoundDescription = "Error: parameter not set";

        public void ChangeMapObject(bool useFX = true)
        {
            MapManager.Instance.ChangeObjectState(UniqueId, StateId, true, useFX, Continue);
        }

        public override void OnEnter()
        {
            ChangeMapObject(PlayFx);
        }
        

        public override string GetSummary()
        {
            // Fills UniqueId and StateId into the template, e.g. UniqueId "gate" and StateId
            // "open" give "Change gate to state open".
            string description = string.Format(defaultDescription, UniqueId, StateId);
            return description;
        }

        public override Color GetButtonColor()
        {
            return new Color32(184, 210, 235, 255);
        }
    }
}
