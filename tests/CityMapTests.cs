/*
 * Tests that drive the map scene in the shared engine world, one frame at a time through Engine
 * and GameWorld. Every test starts from an initialized MapManager and drives state changes,
 * gestures, camera moves and the blink highlight, then reads back the scene objects and the MapDB
 * records. Tests that change element states end by setting a fixed state through ChangeState
 * (Garden to Weeds, House and Gazebo to Ruin). Later assertions depend on those states, such as
 * Garden reading Weeds.
 */
using System.Linq;
using CityBuilding;
using FendaDex;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.SceneManagement;
using Valroren;
using Valroren.CityBuilding;
using Xunit;

namespace Tests
{
    // The city map of the map scene: elements and their states, background, state animations, customizable
    // elements, camera, blink highlight and sprite swap.
    public class CityMapTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test first runs frames until the map
        /// manager reports it is initialized.
        /// </summary>
        public CityMapTests()
        {
            GameWorld.Start();
            GameWorld.RunUntil(() => MapManager.Instance.Initialized);
        }

        /// <summary>
        /// Asks for a change with both flags true and runs frames until the completion callback
        /// sets the flag, so the change is finished when this returns.
        /// </summary>
        static void ChangeState(string objectId, string stateId)
        {
            bool done = false;
            MapManager.Instance.ChangeObjectState(objectId, stateId, true, true, () => done = true);
            GameWorld.RunUntil(() => done);
        }

        // Loads the map scene again (a restart of the map over the saved data); answers the new manager on the
        // frame the new scene appears.
        static MapManager ReloadMap()
        {
            // The old manager is kept so its destruction can be seen: Unity's overloaded == makes
            // a destroyed object compare equal to null, and by then Instance is the manager of the
            // new scene.
            var old = MapManager.Instance;
            TPLoadingScreenManager.LoadScene("MapScene", null);
            GameWorld.RunUntil(() => old == null);
            return MapManager.Instance;
        }

        [Fact]
        public void MapIsBuiltBehindTheLoadingScreenWithOneObjectPerElementInItsSavedState()
        {
            // Writes Flowers as the saved Garden state before the reload, so the rebuilt map must
            // take it from the database.
            MapDB.GetDB().UpdateOrCreateMapElement("Garden", "Flowers");
            var manager = ReloadMap();
            var screen = GameObject.Find("MapLoadingScreen(Clone)");
            Assert.True(manager.Initialized);
            // The loading screen is fully opaque when the manager is already initialized. Three
            // frames later it is fading, and the test then waits, with a limit of 60, for the
            // screen object to be destroyed.
            Assert.Equal(1f, screen.GetComponentInChildren<CanvasGroup>().alpha);
            Engine.RunFrames(3);
            Assert.InRange(screen.GetComponentInChildren<CanvasGroup>().alpha, 0.01f, 0.99f);
            GameWorld.RunUntil(() => screen == null, 60);

            Assert.Equal(4, Object.FindObjectsOfType<Transform>().Count(t => t.name == "BGTile(Clone)"));
            var ids = new[] { "House", "Garden", "Gazebo" };
            // Each element's expected state is its saved CurrentStateId or, when it has no record
            // (?. gives null), the pool's InitialState. For example, Garden gives Flowers from the
            // database.
            Assert.Equal(ids.Select(id => MapDB.GetDB().FindMapElementByObjectId(id)?.CurrentStateId ?? ChangeableObjectPool.GetChangeableObject(id).InitialState),
                ids.Select(id => GameObject.Find(id).GetComponent<ChangeableObject>().currentState));
            Assert.Equal("Flowers", GameObject.Find("Garden").GetComponent<ChangeableObject>().currentState);
            // Exactly one Garden object shows the reload did not build an element twice.
            Assert.Single(Object.FindObjectsOfType<ChangeableObject>(), o => o.name == "Garden");
            ChangeState("Garden", "Weeds");
        }

        [Fact]
        public void ChangingAStateAnimatesSwapsSavesAndSurvivesARestart()
        {
            var house = GameObject.Find("House").GetComponent<ChangeableObject>();
            // Child 0 is the object of the current state; it is kept to check that the change
            // destroys it.
            var before = house.transform.GetChild(0).gameObject;
            bool done = false, sounded = false;
            int frames = 0;
            MapManager.Instance.ChangeObjectState("House", "Built", true, true, () => done = true);
            // The sound flag is sticky through |=, so a sound heard on any frame before the
            // callback counts, and frames counts how long the change took.
            GameWorld.RunUntil(() =>
            {
                sounded |= TalriDor.Audio.IsSoundPlaying("sfx_narrative_map_clean_fade");
                frames++;
                return done;
            });

            Assert.True(sounded);
            Assert.True(frames > 10, "the callback came before the out-animation ended");
            Assert.True(before == null);
            // The new state is shown by a freshly instantiated House_Built prefab, and the new
            // state is also saved in MapDB.
            Assert.Equal("House_Built(Clone)", house.transform.GetChild(0).name);
            Assert.Equal("Built", house.currentState);
            Assert.Equal("Built", MapDB.GetDB().FindMapElementByObjectId("House").CurrentStateId);

            // The reload rebuilds the map from the saved data, so Built must come back.
            ReloadMap();
            Assert.Equal("Built", GameObject.Find("House").GetComponent<ChangeableObject>().currentState);
            ChangeState("House", "Ruin");
        }

        [Fact]
        public void UnknownIdsChangeNothingAndAnUnpersistedStateIsSavedOnlyOnCommit()
        {
            var garden = GameObject.Find("Garden").GetComponent<ChangeableObject>();
            // May be null when Garden has no record yet; the later checks compare against whatever
            // it is.
            string saved = MapDB.GetDB().FindMapElementByObjectId("Garden")?.CurrentStateId;
            bool called = false;
            // An unknown state and an unknown element are both ignored. Neither callback fires
            // within five frames, the state and its saved record stay as they were, and no record
            // is created for the unknown id.
            MapManager.Instance.ChangeObjectState("Garden", "NoSuchState", true, true, () => called = true);
            MapManager.Instance.ChangeObjectState("NoSuchElement", "Flowers", true, true, () => called = true);
            Engine.RunFrames(5);
            Assert.False(called);
            Assert.Equal("Weeds", garden.currentState);
            Assert.Equal(saved, MapDB.GetDB().FindMapElementByObjectId("Garden")?.CurrentStateId);
            Assert.Null(MapDB.GetDB().FindMapElementByObjectId("NoSuchElement"));

            bool done = false;
            // With both flags false the change completes before any frame runs, but it is not
            // written to MapDB until CommitMapElements.
            MapManager.Instance.ChangeObjectState("Garden", "Flowers", false, false, () => done = true);
            Assert.True(done && garden.currentState == "Flowers", "a change without fx is not immediate");
            Assert.Equal(saved, MapDB.GetDB().FindMapElementByObjectId("Garden")?.CurrentStateId);
            MapManager.Instance.CommitMapElements();
            Assert.Equal("Flowers", MapDB.GetDB().FindMapElementByObjectId("Garden").CurrentStateId);
            ChangeState("Garden", "Weeds");
        }

        [Fact]
        public void CustomizableElementReportsTapAndLongPress()
        {
            // The customizable element is looked up only after Gazebo is in its Built state.
            ChangeState("Gazebo", "Built");
            var element = GameObject.Find("Gazebo").GetComponentInChildren<CustomizableMapElement>();
            int taps = 0, longPresses = 0;
            element.OnTap = () => taps++;
            element.OnLongPress = () => longPresses++;

            element.GetComponent<PressGesture>().TestPress(new Vector2(100, 100));
            Assert.Equal(1, taps);

            // A long press opens the CustomizationLongPress popup without calling OnLongPress yet.
            // A press while it is open is not counted as a tap, and OnLongPress fires once within
            // the limit of 200 while the popup goes away.
            element.GetComponent<TouchScript.Gestures.LongPressGesture>().TestLongPress(new Vector2(100, 100));
            var canvas = Valroren.ScreenFlow.ScreenManager.instance.popupCanvas.transform;
            Assert.NotNull(canvas.Find("CustomizationLongPress(Clone)"));
            element.GetComponent<PressGesture>().TestPress(new Vector2(100, 100));
            Assert.Equal(0, longPresses);
            GameWorld.RunUntil(() => longPresses == 1, 200);
            Assert.Equal(1, taps);
            Assert.Null(canvas.Find("CustomizationLongPress(Clone)"));

            // With long press disabled, no popup opens and a press counts as a tap again, bringing
            // taps to 2.
            element.IsLongPressEnabled = false;
            element.GetComponent<TouchScript.Gestures.LongPressGesture>().TestLongPress(new Vector2(100, 100));
            Assert.Null(canvas.Find("CustomizationLongPress(Clone)"));
            element.GetComponent<PressGesture>().TestPress(new Vector2(100, 100));
            Assert.Equal(2, taps);
            element.IsLongPressEnabled = true;
            ChangeState("Gazebo", "Ruin");
        }

        [Fact]
        public void CameraPansWithInertiaInsideTheBoundsAndRefusesZoomPastTheLimits()
        {
            var camera = GameObject.Find("MapCamera").GetComponent<Camera>();
            var controller = camera.GetComponent<CameraController>();
            var gesture = camera.GetComponent<ScreenTransformGesture>();
            var bounds = GameObject.Find("Bound").GetComponent<BoxCollider2D>().bounds;
            var start = camera.transform.position;

            // A drag of -20 in x moves the camera toward +x. A further gain in x over 30 frames
            // after release shows inertia.
            gesture.TestTransformStart(new Vector2(400, 300));
            gesture.TestTransform(new Vector3(-20, 0, 0));
            gesture.TestTransformEnd();
            Engine.Frame();
            float afterRelease = camera.transform.position.x;
            Engine.RunFrames(30);
            Assert.True(afterRelease > start.x && camera.transform.position.x > afterRelease, "no pan or no inertia");

            gesture.TestTransformStart(new Vector2(400, 300));
            // A huge drag must end clamped so the view edge meets the bound: the centre sits at
            // bounds.max minus the half size. For example, size 5 on a 1600x900 screen gives
            // halfWidth 5*1600/900, about 8.89.
            gesture.TestTransform(new Vector3(-100000, -100000, 0));
            gesture.TestTransformEnd();
            Engine.RunFrames(30);
            float halfWidth = camera.orthographicSize * Screen.width / Screen.height;
            Assert.Equal(bounds.max.x - halfWidth, camera.transform.position.x, 3);
            Assert.Equal(bounds.max.y - camera.orthographicSize, camera.transform.position.y, 3);

            float size = camera.orthographicSize;
            // A step past maxCamSize and a step down to zero size are both refused, leaving the
            // size unchanged. A step of -1 is applied and shows after one frame.
            controller.IncrementCameraSize(controller.maxCamSize - size + 0.1f);
            controller.IncrementCameraSize(-size);
            Assert.Equal(size, camera.orthographicSize);
            controller.IncrementCameraSize(-1f);
            Engine.Frame();
            Assert.Equal(size - 1f, camera.orthographicSize);
            controller.IncrementCameraSize(1f);
            // Restores the size and position so later tests start from the same view.
            camera.transform.position = start;
            Engine.Frame();

            // A camera with no bounds generator keeps its size and zooms within its size limits.
            var unbounded = new GameObject("UnboundedCamera");
            // The object stays inactive until targetCamera is set, because Unity runs a
            // component's Awake and OnEnable only when its object becomes active.
            unbounded.SetActive(false);
            var unboundedCamera = unbounded.AddComponent<Camera>();
            unboundedCamera.orthographicSize = 5f;
            var unboundedController = unbounded.AddComponent<CameraController>();
            unboundedController.targetCamera = unboundedCamera;
            unbounded.SetActive(true);
            Engine.Frame();
            unboundedController.IncrementCameraSize(1f);
            // Without bounds the zoom from 5 to 6 is within limits and is read back with no frame
            // run in between.
            Assert.Equal(6f, unboundedCamera.orthographicSize);
            Object.Destroy(unbounded);
        }

        [Fact]
        public void APressStopsInertiaAndALongPressDuringTheDragPreventsIt()
        {
            var camera = GameObject.Find("MapCamera").GetComponent<Camera>();
            var gesture = camera.GetComponent<ScreenTransformGesture>();
            var start = camera.transform.position;

            gesture.TestTransformStart(new Vector2(400, 300));
            gesture.TestTransform(new Vector3(-20, 0, 0));
            gesture.TestTransformEnd();
            Engine.Frame();
            // A press during the inertia stops the camera at once; the position stays the same for
            // ten frames.
            camera.GetComponent<PressGesture>().TestPress(new Vector2(400, 300));
            float pressedAt = camera.transform.position.x;
            Engine.RunFrames(10);
            Assert.Equal(pressedAt, camera.transform.position.x);

            gesture.TestTransformStart(new Vector2(400, 300));
            // A long press during the drag leaves no inertia after release.
            camera.GetComponent<TouchScript.Gestures.LongPressGesture>().TestLongPress(new Vector2(400, 300));
            gesture.TestTransform(new Vector3(-20, 0, 0));
            gesture.TestTransformEnd();
            float releasedAt = camera.transform.position.x;
            Engine.RunFrames(10);
            Assert.Equal(releasedAt, camera.transform.position.x);
            camera.transform.position = start;
            Engine.Frame();
        }

        [Fact]
        public void BlinkFlashesTheStateSpritesAndRestoresThemAndTheSignSpriteSwaps()
        {
            ChangeState("House", "Built");
            var state = GameObject.Find("House").transform.GetChild(0);
            // The highlight is parented under the state object. After one frame, every sprite
            // renderer below it shares one material, whose _FlashAmount is sampled for 120 frames.
            var blink = Object.Instantiate(Resources.Load<GameObject>("CityBuilding/BlinkHighlight"), state);
            Engine.Frame();
            var renderers = state.GetComponentsInChildren<SpriteRenderer>();
            var flash = renderers[0].sharedMaterial;
            Assert.All(renderers, r => Assert.Same(flash, r.sharedMaterial));
            float highest = 0f;
            for (int i = 0; i < 120; i++)
            {
                Engine.Frame();
                highest = Mathf.Max(highest, flash.GetFloat("_FlashAmount"));
            }
            // The flash peak must lie between 0.3 and 0.45. Destroying the highlight puts every
            // renderer back on the default sprite shader.
            Assert.InRange(highest, 0.3f, 0.45f);
            Object.Destroy(blink);
            Engine.Frame();
            Assert.All(renderers, r => Assert.Equal("Sprites/Default", r.sharedMaterial.shader.name));

            var sign = state.Find("Sign").GetComponent<ChangeableSprite>();
            var sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
            // Counts active StateChangeFx objects: swapping without fx adds none, and swapping
            // with fx sets the sprite and adds exactly one.
            int fxBefore = Object.FindObjectsOfType<Transform>().Count(t => t.name == "StateChangeFx(Clone)" && t.gameObject.activeInHierarchy);
            sign.ChangeSpriteTo(sprite, false);
            Assert.Equal(fxBefore, Object.FindObjectsOfType<Transform>().Count(t => t.name == "StateChangeFx(Clone)" && t.gameObject.activeInHierarchy));
            sign.ChangeSpriteTo(sprite, true);
            Assert.Same(sprite, sign.GetComponent<SpriteRenderer>().sprite);
            Assert.Equal(fxBefore + 1, Object.FindObjectsOfType<Transform>().Count(t => t.name == "StateChangeFx(Clone)" && t.gameObject.activeInHierarchy));
            // Puts House back in Ruin, the state the other House changes end with.
            ChangeState("House", "Ruin");
        }
    }
}
