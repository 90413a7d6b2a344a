/*
 * Small value types for city building: animation and flow-context choices, an option's config with
 * its bought state and price, and an element's config with its serialized state.
 */
namespace Valroren.CityBuilding
{
    public enum AnimationType
    {
        SCALE,
        TRANSLATE
    }

    public struct CustomizableOptionState
    {
        public CustomizableOption Config;
        public bool IsBought;
        public int Price;
    }

    public enum CustomizationFlowContext
    {
        NARRATIVE,
        MAP
    }

    public struct ElementState
    {
        public MapElementConfig Config;
        public Persistence.MapElementState SerializedState;
    }
}
