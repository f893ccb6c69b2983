/*
 * Tests for menu button feedback, scroll-on-select, cursor lock arbitration, the cuboid, plane and
 * cable mesh generators, and several level helper components. Each test builds GameObjects in a
 * scene or level callback, advances the engine loop, and asserts on transforms, colors, meshes,
 * shader globals or posted sound events. The `Scene` helper registers and loads its callback so
 * component Awake runs only after the test has set their fields. `Posted` reads the sound engine's
 * record of posted events. `DistanceToSegment` measures cable vertices against the knot polyline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using Prinetix.Swaperoo;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Splines;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class MenuAndLevelBuildingTests : EngineTest
    {
        /// <summary>Builds objects as a scene load would: their Awake runs after the build.</summary>
        private static void Scene(Action build)
        {
            // The callback ignores the catalog's argument. Objects it creates reach the test body
            // only through captured locals, which stay null until `Load` runs the callback.
            SceneCatalog.Register("Test", _ => build());
            SceneCatalog.Load("Test");
        }

        /// <summary>
        /// This only checks that a post with this name exists somewhere in the record. It does not
        /// count or order posts, so an earlier post of the same name in the test also satisfies it.
        /// </summary>
        private static bool Posted(string eventName) => AkSoundEngine.Posted.Any(p => p.EventName == eventName);

        [Fact]
        public void MenuButtonsAnimateAndSoundOnHoverSelectAndClick()
        {
            // These are assigned inside the build callback and read after `Scene` returns.
            Button button = null;
            Image arrow = null, highlight = null;
            Scene(() =>
            {
                // The EventSystem makes `EventSystem.current` available to the selection calls and
                // pointer data below.
                new GameObject("EventSystem").AddComponent<EventSystem>();
                button = new GameObject("Button").AddComponent<Button>();
                arrow = GameScenes.Child(button.gameObject, "Arrow").AddComponent<Image>();
                highlight = GameScenes.Child(button.gameObject, "Highlight").AddComponent<Image>();
                var go = button.gameObject;
                // Each feedback component gets its serialized fields set by name on the button's
                // own GameObject, so pointer and selection events sent to the button reach all
                // six.
                GameScenes.Add<ArrowHoverFeedback>(go, ("image", arrow));
                GameScenes.Add<HighlightSelectionFeedback>(go, ("highlight", highlight));
                GameScenes.Add<SoundSelectFeedback>(go, ("soundEvent", new AK.Wwise.Event("Play_Select")));
                GameScenes.Add<ArrowClickFeedback>(go, ("button", button), ("image", arrow));
                GameScenes.Add<HighlightClickFeedback>(go, ("button", button), ("highlight", highlight));
                GameScenes.Add<SoundClickFeedback>(go, ("button", button), ("soundEvent", new AK.Wwise.Event("Play_Click")));
            });
            // After one loop step the highlight must start fully transparent, before any hover or
            // selection.
            EngineLoop.Step();
            Assert.Equal(0, highlight.color.a);

            var pointer = new PointerEventData(EventSystem.current);
            // Hovering for 0.1 s scales the arrow to 1.1 on x, within 3 decimals. Leaving for
            // another 0.1 s brings it back to 1.
            ExecuteEvents.Execute(button.gameObject, pointer, ExecuteEvents.pointerEnterHandler);
            EngineLoop.RunFor(0.1f);
            Assert.Equal(1.1f, arrow.transform.localScale.x, 3);
            ExecuteEvents.Execute(button.gameObject, pointer, ExecuteEvents.pointerExitHandler);
            EngineLoop.RunFor(0.1f);
            Assert.Equal(1f, arrow.transform.localScale.x, 3);

            // Selection feedback is checked without stepping the loop, so the highlight color and
            // the select sound must change within the `SetSelectedGameObject` call itself.
            EventSystem.current.SetSelectedGameObject(button.gameObject);
            Assert.Equal(Color.white, highlight.color);
            Assert.True(Posted("Play_Select"));
            EventSystem.current.SetSelectedGameObject(null);
            Assert.Equal(0, highlight.color.a);

            // The click feedback runs on unscaled time, so it plays while the game is paused.
            Time.timeScale = 0;
            // With `timeScale` at 0, a single step must already show the animation mid-way: the
            // arrow scale is between 1.01 and 1.3 and the highlight is partly visible. After 0.2 s
            // more, both are back at rest.
            ExecuteEvents.Execute(button.gameObject, pointer, ExecuteEvents.pointerClickHandler);
            EngineLoop.Step();
            Assert.True(Posted("Play_Click"));
            Assert.InRange(arrow.transform.localScale.x, 1.01f, 1.3f);
            Assert.InRange(highlight.color.a, 0.01f, 0.99f);
            EngineLoop.RunFor(0.2f);
            Assert.Equal(1f, arrow.transform.localScale.x, 3);
            Assert.Equal(Vector3.one, highlight.transform.localScale);
            Assert.Equal(0, highlight.color.a);
        }

        [Fact]
        public void SelectingAnItemBelowTheViewportScrollsItJustIntoView()
        {
            // The viewport is 400 tall. The content is 1000 tall with its pivot at the top and is
            // anchored 200 up. Item `i` is 100 tall with its center at `450 - 100 * i`, so item 6
            // is centered at -150 and item 0 at 450.
            RectTransform viewport = null, content = null;
            var items = new List<RectTransform>();
            Scene(() =>
            {
                new GameObject("EventSystem").AddComponent<EventSystem>();
                var scroll = new GameObject("Scroll").AddComponent<ScrollRect>();
                viewport = GameScenes.Child(scroll.gameObject, "Viewport").AddComponent<RectTransform>();
                viewport.sizeDelta = new Vector2(200, 400);
                content = GameScenes.Child(viewport.gameObject, "Content").AddComponent<RectTransform>();
                content.sizeDelta = new Vector2(200, 1000);
                content.pivot = new Vector2(0.5f, 1);
                content.anchoredPosition = new Vector2(0, 200);
                for (int i = 0; i < 10; i++)
                {
                    var item = GameScenes.Child(content.gameObject, $"Item{i}").AddComponent<RectTransform>();
                    item.sizeDelta = new Vector2(200, 100);
                    item.anchoredPosition = new Vector2(0, 450 - 100 * i);
                    item.gameObject.AddComponent<Button>();
                    items.Add(item);
                }
                scroll.content = content;
                scroll.viewport = viewport;
                // `AutoScrollOnSelect` gets the ScrollRect and viewport it scrolls against.
                GameScenes.Add<AutoScrollOnSelect>(scroll.gameObject, ("scrollRect", scroll), ("viewport", viewport));
            });

            // Item 6 lies below the view. After one step its bottom edge, measured in viewport
            // space, must sit exactly on the viewport's bottom edge, so the scroll goes no further
            // than needed.
            EventSystem.current.SetSelectedGameObject(items[6].gameObject);
            EngineLoop.Step();
            Assert.Equal(viewport.rect.yMin, items[6].GetRectBounderyInTargetLocalSpace(viewport).Min.y, 2);

            // Scrolling back up to item 0 must align its top edge with the viewport's top edge, to
            // 2 decimals.
            EventSystem.current.SetSelectedGameObject(items[0].gameObject);
            EngineLoop.Step();
            Assert.Equal(viewport.rect.yMax, items[0].GetRectBounderyInTargetLocalSpace(viewport).Max.y, 2);
        }

        [Fact]
        public void TheCursorFollowsTheHighestPriorityRequest()
        {
            BootToMenu();
            // The three components serve only as distinct requester keys for the cursor requests.
            var a = new GameObject("A").AddComponent<TestLevelLoader>();
            var b = new GameObject("B").AddComponent<TestLevelLoader>();
            var c = new GameObject("C").AddComponent<TestLevelLoader>();

            // A single Locked request at priority 1 both locks and hides the cursor.
            CursorController.AddCursorModeRequest(a, CursorLockMode.Locked, 1);
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            Assert.False(Cursor.visible);

            // A priority-2 None request outranks the priority-1 Locked one and makes the cursor
            // visible again.
            CursorController.AddCursorModeRequest(b, CursorLockMode.None, 2);
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
            Assert.True(Cursor.visible);

            // A tie at the top priority goes to the mode most requests share.
            CursorController.AddCursorModeRequest(c, CursorLockMode.Confined, 2);
            // `a` requests again at priority 2. The lock state still reads None here, and it turns
            // Confined only once `b` is removed.
            CursorController.AddCursorModeRequest(a, CursorLockMode.Confined, 2);
            Assert.Equal(CursorLockMode.None, Cursor.lockState);

            CursorController.RemoveCursorModeRequest(b);
            Assert.Equal(CursorLockMode.Confined, Cursor.lockState);
            // Once `b`, `c` and `a` have all been removed, the lock state reads None.
            CursorController.RemoveCursorModeRequest(c);
            CursorController.RemoveCursorModeRequest(a);
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
        }

        [Fact]
        public void UpdatingACuboidBuildsItsMeshFitsItsColliderAndTellsTheGeometryVfx()
        {
            CuboidMeshGenerator generator = null;
            MeshFilter vfxFilter = null;
            Scene(() =>
            {
                var block = new GameObject("Block");
                block.AddComponent<BoxCollider>();
                // `bevelWidth` feeds the second submesh, and `verticalColliderExtension` lengthens
                // the collider on y.
                generator = GameScenes.Add<CuboidMeshGenerator>(block, ("meshFilter", block.AddComponent<MeshFilter>()),
                    ("bevelWidth", 0.1f), ("verticalColliderExtension", 2f));
                var vfx = GameScenes.Child(block, "GeometryVFX");
                vfxFilter = vfx.AddComponent<MeshFilter>();
                GameScenes.Add<MoveableLevelGeometryVFX>(vfx, ("filter", vfxFilter), ("meshRenderer", vfx.AddComponent<MeshRenderer>()),
                    ("particles", vfx.AddComponent<ParticleSystem>()));
            });
            // Offsets are set after the scene load, so they act only through the explicit
            // `UpdateMesh` call.
            generator.Offsets = new CuboidMeshGenerator.CuboidOffsets { Right = 3, Left = 1, Up = 2, Front = 1, Back = 1 };

            generator.UpdateMesh();

            Mesh mesh = generator.GetComponent<MeshFilter>().sharedMesh;
            // 36 indices in submesh 0 make 12 triangles, two per face of the box. The bevel
            // triangles go to submesh 1.
            Assert.Equal(120, mesh.vertices.Length);
            Assert.Equal(2, mesh.subMeshCount);
            Assert.Equal(36, mesh.GetTriangles(0).Length);
            Assert.NotEmpty(mesh.GetTriangles(1));
            var collider = generator.GetComponent<BoxCollider>();
            // With Right 3, Left 1 and Front and Back 1, the x extent is 3 + 1 = 4 centered at (3
            // - 1) / 2 = 1, and the z extent is 2 centered at 0. Up 2 plus the extension 2 gives a
            // height of 4 centered at y 2, so the box spans y 0 to 4.
            Assert.Equal(new Vector3(1, 2, 0), collider.center);
            Assert.Equal(new Vector3(4, 4, 2), collider.size);
            // The VFX copy merges both submeshes into one while keeping the full index count.
            Assert.Equal(1, vfxFilter.sharedMesh.subMeshCount);
            Assert.Equal(mesh.triangles.Length, vfxFilter.sharedMesh.triangles.Length);

            // Without a bevel the second submesh is empty.
            generator.SetField("bevelWidth", 0f);
            // `mesh` still refers to the Mesh read before. This check therefore holds only if
            // `UpdateMesh` rewrites that same Mesh instead of assigning a new one.
            generator.UpdateMesh();
            Assert.Empty(mesh.GetTriangles(1));
        }

        [Fact]
        public void UpdatingAPlaneBuildsItsQuadAndFitsItsCollider()
        {
            var plane = GameScenes.Inactive("Plane");
            plane.AddComponent<BoxCollider>();
            var generator = GameScenes.Add<PlaneMeshGenerator>(plane, ("meshFilter", plane.AddComponent<MeshFilter>()));
            // The offsets give x from -Left to Right (-1 to 3) and y from -Bottom to Top (0 to 2),
            // on z 0.
            generator.Offsets = new PlaneMeshGenerator.PlaneOffsets { Right = 3, Left = 1, Top = 2, Bottom = 0 };

            generator.UpdateMesh();

            Mesh mesh = plane.GetComponent<MeshFilter>().sharedMesh;
            // Corners run bottom-left, top-left, top-right, bottom-right. Triangles 0-1-2 and
            // 0-2-3 cover the quad, and every normal points along -z.
            Assert.Equal(new[] { new Vector3(-1, 0, 0), new Vector3(-1, 2, 0), new Vector3(3, 2, 0), new Vector3(3, 0, 0) }, mesh.vertices);
            Assert.Equal(new[] { 0, 1, 2, 0, 2, 3 }, mesh.triangles);
            Assert.All(mesh.normals, n => Assert.Equal(Vector3.back, n));
            // The collider sits at the quad's middle (1, 1), with the quad's 4 by 2 size and a
            // fixed depth of 0.1.
            Assert.Equal(new Vector3(1, 1, 0), plane.GetComponent<BoxCollider>().center);
            Assert.Equal(new Vector3(4, 2, 0.1f), plane.GetComponent<BoxCollider>().size);
        }

        [Fact]
        public void ACableIsATubeAroundItsKnots()
        {
            var cable = new GameObject("Cable", typeof(MeshFilter), typeof(SplineContainer));
            // The three knots form an L with a right-angle corner at (0, 0, 2).
            var points = new[] { new Vector3(0, 0, 0), new Vector3(0, 0, 2), new Vector3(2, 0, 2) };
            cable.GetComponent<SplineContainer>().Spline = new Spline(points.Select(p => new BezierKnot(new float3(p.x, p.y, p.z))));
            var generator = cable.AddComponent<CableMeshGenerator>();

            generator.GenerateMesh();

            Mesh mesh = cable.GetComponent<MeshFilter>().sharedMesh;
            Assert.NotEmpty(mesh.triangles);
            // Rings stand at the pipe radius around the knots; the rounded corner cuts slightly inside.
            var distances = mesh.vertices.Select(v =>
                Mathf.Min(DistanceToSegment(v, points[0], points[1]), DistanceToSegment(v, points[1], points[2]))).ToList();
            // Each vertex's distance is taken to the nearer of the two legs. Values must fall
            // between 0.07 and 0.101, with the lower bound allowing for the corner's rounding.
            Assert.All(distances, d => Assert.InRange(d, 0.07f, 0.101f));
            // A vertex exactly 0.1 from each end knot shows the tube reaches both ends at full
            // radius.
            Assert.Contains(mesh.vertices, v => Mathf.Abs(Vector3.Distance(v, points[0]) - 0.1f) < 1e-4f);
            Assert.Contains(mesh.vertices, v => Mathf.Abs(Vector3.Distance(v, points[2]) - 0.1f) < 1e-4f);
            // The mesh goes onto the cable's own MeshFilter, and no child objects are created.
            Assert.Equal(0, cable.transform.childCount);

            // A spline with its first knot only, as while it is being placed, builds nothing.
            cable.GetComponent<SplineContainer>().Spline = new Spline(new[] { new BezierKnot(new float3(0, 0, 0)) });
            // The test checks only that a lone knot adds no children.
            generator.GenerateMesh();
            Assert.Equal(0, cable.transform.childCount);
        }

        [Fact]
        public void LevelHelpersFaceTheCameraSetTheWindAndFollowTheirParents()
        {
            GameObject billboard = null, aimBox = null, aimBoxParent = null, fade = null;
            ParticleSystem particles = null;
            Rigidbody body = null;
            // The same tag asset is given to the exit zone and to the fade, which lets the fade
            // recognize the zone.
            var exitTag = GameScenes.Asset<ScriptableTag>("LevelExit");
            LoadLevel(() =>
            {
                var sign = new GameObject("Sign");
                sign.transform.position = new Vector3(10, 1.6f, 5);
                billboard = GameScenes.Child(sign, "Billboard");
                // The sign sits at (10, 1.6, 5). With `pushToCamera` on, the billboard ends up
                // facing +z and moved one unit along -z, to z 4.
                GameScenes.Add<Billboard>(billboard, ("pushToCamera", true));
                particles = GameScenes.Child(sign.AddComponent<MeshRenderer>().gameObject, "Sparks").AddComponent<ShapeMeshRendererSetter>()
                    .GetComponent<ParticleSystem>();
                var wind = new GameObject("Wind");
                // A yaw of 90 degrees turns the wind object's forward to +x, which is published as
                // `_WindDirection` (1, 0, 0, 0) with strength 0.5.
                wind.transform.rotation = Quaternion.Euler(0, 90, 0);
                GameScenes.Add<WindManager>(wind, ("windStrength", 0.5f));
                body = new GameObject("Crate").AddComponent<Rigidbody>();
                body.isKinematic = true;
                GameScenes.Add<CustomSleepThreshold>(body.gameObject, ("body", body), ("sleepThreshold", 0.1f));
                aimBoxParent = new GameObject("Target");
                aimBox = GameScenes.Child(aimBoxParent, "AimBox");
                // The aim box is built as a child of Target, with a ParentConstraint.
                GameScenes.Add<AimAssistBox>(aimBox, ("parentConstraint", aimBox.AddComponent<UnityEngine.Animations.ParentConstraint>()));
                var exit = new GameObject("ExitFadeZone");
                exit.transform.position = new Vector3(30, 1, 0);
                // The exit is a trigger box centered at (30, 1, 0). Its tag marks it as the level
                // exit, and the distance provider gets a transition border of 2 and a red fade
                // color.
                GameScenes.Trigger(exit, new Vector3(10, 10, 10));
                GameScenes.Add<ScriptableTags>(exit, ("tags", new List<ScriptableTag> { exitTag }));
                GameScenes.Add<PortalDistanceProvider>(exit, ("boxCollider", exit.GetComponent<BoxCollider>()),
                    ("TransitionBorder", new Vector3(2, 2, 2)), ("fadeColor", Color.red));
                fade = new GameObject("ScreenFade");
                // The small sphere collider lets the fade object register inside the exit trigger.
                fade.AddComponent<SphereCollider>().radius = 0.1f;
                GameScenes.Add<PortalScreenFade>(fade, ("levelExitTag", exitTag), ("image", fade.AddComponent<Image>()));
            });

            Assert.Equal(Vector3.forward, billboard.transform.forward);
            Assert.Equal(new Vector3(10, 1.6f, 4), billboard.transform.position);
            Assert.True(new Vector4(1, 0, 0, 0) == Shader.GetGlobalVector("_WindDirection"));
            Assert.Equal(0.5f, Shader.GetGlobalFloat("_WindStrength"));
            Assert.Same(particles.transform.parent.GetComponent<MeshRenderer>(), particles.shape.meshRenderer);
            Assert.True(particles.isPlaying);
            Assert.Equal(0.1f, body.sleepThreshold);

            // After the load the aim box is detached from Target, yet it keeps following Target's
            // position through the constraint after one step.
            Assert.Null(aimBox.transform.parent);
            aimBoxParent.transform.position = new Vector3(3, 4, 5);
            EngineLoop.Step();
            Assert.Equal(new Vector3(3, 4, 5), aimBox.transform.position);
            Object.Destroy(aimBoxParent);
            EngineLoop.RunFor(0.1f);
            // Unity's bool conversion is false for a destroyed object, so this asserts the aim box
            // was destroyed after its target.
            Assert.False(aimBox);

            // The fade deepens toward the portal's core and clears on leaving its zone.
            fade.transform.position = new Vector3(30, 1, 4);
            EngineLoop.RunFor(0.1f);
            Assert.Equal(0.25f, fade.GetComponent<Image>().color.a, 3);
            fade.transform.position = new Vector3(30, 1, 0);
            EngineLoop.RunFor(0.1f);
            Assert.Equal(Color.red, fade.GetComponent<Image>().color);
            fade.transform.position = new Vector3(30, 1, 10);
            EngineLoop.RunFor(0.1f);
            Assert.Equal(0, fade.GetComponent<Image>().color.a);
        }

        [Fact]
        public void ContactsFreezeRotationAndKeysLightTheirGenerator()
        {
            var movingTag = GameScenes.Asset<ScriptableTag>("MovableGeometry");
            var keyTag = GameScenes.Asset<ScriptableTag>("GeneratorKey");
            Rigidbody crate = null;
            GameObject key = null, connector = null;
            MeshRenderer generatorSource = null;
            LoadLevel(() =>
            {
                var platform = new GameObject("Platform");
                // The platform carries the movable-geometry tag that both crate components are
                // configured to react to.
                platform.transform.position = new Vector3(20, 0, 0);
                platform.AddComponent<BoxCollider>();
                GameScenes.Add<ScriptableTags>(platform, ("tags", new List<ScriptableTag> { movingTag }));
                crate = new GameObject("Crate").AddComponent<Rigidbody>();
                // The crate starts 3 units above the platform and is held kinematic until the test
                // releases it.
                crate.transform.position = new Vector3(20, 3, 0);
                crate.isKinematic = true;
                var box = crate.gameObject.AddComponent<BoxCollider>();
                GameScenes.Add<FreezeRotationOnCollision>(crate.gameObject, ("collisionTag", movingTag), ("rb", crate));
                GameScenes.Add<DynamicLevelObject>(crate.gameObject, ("movableGeometryTag", movingTag), ("coll", box));

                var generator = new GameObject("Generator");
                // The generator trigger sits at (-20, 0, 0) and the key starts 10 units away on z.
                // The key begins outside the trigger, and its connector starts inactive.
                generator.transform.position = new Vector3(-20, 0, 0);
                GameScenes.Trigger(generator, new Vector3(2, 2, 2));
                var emitter = GameScenes.Add<TriggerSignalEmitter>(generator, ("triggerTags", new[] { keyTag }));
                generatorSource = generator.AddComponent<MeshRenderer>();
                generatorSource.sharedMaterial = new Material((Shader)null);
                // The generator VFX listens to the emitter, which reacts only to colliders tagged
                // with the key tag.
                GameScenes.Add<SignalGeneratorVFX>(generator, ("emitter", emitter), ("connectorTarget", generator.transform),
                    ("energySourceRenderer", generatorSource), ("activeSoundEvent", new AK.Wwise.Event("Play_Generator_On")));
                key = new GameObject("Key");
                key.transform.position = new Vector3(-20, 0, 10);
                key.AddComponent<BoxCollider>();
                GameScenes.Add<ScriptableTags>(key, ("tags", new List<ScriptableTag> { keyTag }));
                connector = GameScenes.Child(key, "Connector");
                connector.AddComponent<UnityEngine.VFX.VisualEffect>();
                connector.AddComponent<UnityEngine.VFX.Utility.VFXPropertyBinder>();
                connector.SetActive(false);
                var keySource = key.AddComponent<MeshRenderer>();
                keySource.sharedMaterial = new Material((Shader)null);
                GameScenes.Add<GeneratorKeyVFX>(key, ("swapable", key.AddComponent<Swapable>()), ("energySourceRenderer", keySource))
                    .Connector = connector;
            });
            Collider entered = null, left = null;
            // The handlers are attached before the crate is released, so the first contact event
            // is captured.
            DynamicLevelObject.MovableGeometryCollisionEnter += c => entered = c;
            DynamicLevelObject.MovableGeometryCollisionExit += c => left = c;

            crate.isKinematic = false;
            // Once released, the crate falls onto the platform, where contact freezes its rotation
            // and raises the enter event with the crate's collider. Within 2 s more, the rotation
            // unfreezes and the exit event fires.
            Assert.True(EngineLoop.RunUntil(() => crate.freezeRotation, 2));
            Assert.Same(crate.GetComponent<Collider>(), entered);
            Assert.True(EngineLoop.RunUntil(() => !crate.freezeRotation, 2));
            Assert.Same(crate.GetComponent<Collider>(), left);

            // Moving the key into the trigger activates the connector, sets `_EnergyProgress` to 1
            // on both renderers and posts the generator sound.
            key.transform.position = new Vector3(-20, 0, 0);
            EngineLoop.RunFor(0.1f);
            Assert.True(connector.activeSelf);
            Assert.Equal(1, key.GetComponent<MeshRenderer>().material.GetFloat("_EnergyProgress"));
            Assert.Equal(1, generatorSource.material.GetFloat("_EnergyProgress"));
            Assert.True(Posted("Play_Generator_On"));
            // Taking the key out deactivates the connector and sets the generator's
            // `_EnergyProgress` back to 0.
            key.transform.position = new Vector3(-20, 0, 10);
            EngineLoop.RunFor(0.1f);
            Assert.False(connector.activeSelf);
            Assert.Equal(0, generatorSource.material.GetFloat("_EnergyProgress"));
            key.transform.position = new Vector3(-20, 0, 0);
            EngineLoop.RunFor(0.1f);
            // After a second entry, the connector carries two position binders.
            Assert.Equal(2, connector.GetComponents<VFXCustomPositionBinder>().Length);
        }

        private static float DistanceToSegment(Vector3 point, Vector3 a, Vector3 b)
        {
            // `t` is the projection of `point` onto `a`→`b`, clamped to [0, 1] so that points past
            // either end measure to that endpoint. For example, (1, 0, 3) against (0, 0, 2)→(2, 0,
            // 2) gives t = 2 / 4 = 0.5, the nearest point (1, 0, 2) and a distance of 1.
            float t = Mathf.Clamp01(Vector3.Dot(point - a, b - a) / (b - a).sqrMagnitude);
            return Vector3.Distance(point, a + t * (b - a));
        }
    }
}
