/*
 * Each test builds objects with SceneHelpers.Node, drives one helper from client_unity_utils
 * through the Unity stubs, and checks numbers that can be worked out by hand. The checks that
 * depend on time advance the stubs with Frames, so elapsed time is a count of fixed steps.
 */
using System;
using System.Collections.Generic;
using client_unity_utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Client.Tests.SceneHelpers;

namespace Client.Tests
{
    public class EngineUtilsTests
    {
        private static void AssertRect(float x, float y, float width, float height, UnityEngine.Rect rect)
        {
            Assert.Equal(x, rect.x, 4);
            Assert.Equal(y, rect.y, 4);
            Assert.Equal(width, rect.width, 4);
            Assert.Equal(height, rect.height, 4);
        }

        private static void AssertVector(float x, float y, float z, Vector3 v)
        {
            Assert.Equal(x, v.x, 4);
            Assert.Equal(y, v.y, 4);
            Assert.Equal(z, v.z, 4);
        }

        [Fact]
        public void CameraAspectUtilBandsAWideDeviceSidewaysAndANarrowOneTopAndBottom()
        {
            Camera sceneCamera = Node("scene camera").AddComponent<Camera>();
            Camera canvasCamera = Node("canvas camera").AddComponent<Camera>();
            CanvasScaler scaler = Node("canvas").AddComponent<CanvasScaler>();
            List<Camera> sceneCameras = new List<Camera> { sceneCamera };
            List<Camera> canvasCameras = new List<Camera> { canvasCamera };
            List<CanvasScaler> scalers = new List<CanvasScaler> { scaler };

            // The 2400x1080 device is wider than the 1280x720 design, so the height of 720 is kept
            // and the width becomes 720*2400/1080 = 1600. The cameras then show 1280/1600 = 0.8 of
            // the width, centred at x 0.1.
            CameraAspectUtil.SetData(1280, 720, 2400, 1080);
            CameraAspectUtil.UpdateAspect(sceneCameras, scalers, canvasCameras);
            Assert.Equal(new Vector2(1600, 720), scaler.referenceResolution);
            AssertRect(0.1f, 0, 0.8f, 1, sceneCamera.rect);
            AssertRect(0.1f, 0, 0.8f, 1, canvasCamera.rect);

            // The 1024x768 device is narrower, so the width of 1280 is kept and the height becomes
            // 1280*768/1024 = 960. The view covers 720/960 = 0.75 of the height, starting at
            // 0.125.
            CameraAspectUtil.SetData(1280, 720, 1024, 768);
            CameraAspectUtil.UpdateAspect(sceneCameras, scalers, canvasCameras);
            Assert.Equal(new Vector2(1280, 960), scaler.referenceResolution);
            AssertRect(0, 0.125f, 1, 0.75f, sceneCamera.rect);
            AssertRect(0, 0.125f, 1, 0.75f, canvasCamera.rect);
        }

        [Fact]
        public void ProportionalScaleScalesInWorldSpaceThroughARotatedScaledParent()
        {
            GameObject effect = Node("effect");
            // The root's own particle system does not get it scaled twice.
            effect.AddComponent<ParticleSystem>();
            GameObject spark = Node("spark", effect);
            spark.AddComponent<ParticleSystem>();
            // Inactive, yet still expected to be scaled.
            spark.SetActive(false);
            effect.transform.localRotation = Quaternion.Euler(0, 0, 90);
            effect.transform.localScale = new Vector3(2, 1, 1);

            GameObjectScaler.ProportionalScale(effect, new Vector3(3, 1, 1));

            // The world X that is tripled lies along the child's local Y under the 90 degree turn.
            AssertVector(1, 3, 1, spark.transform.localScale);
            // The root's local Y, which the turn lays along world X, goes from 1 to 3, while its X
            // of 2 stays.
            AssertVector(2, 3, 1, effect.transform.localScale);
        }

        [Fact]
        public void NodeGetterFindsInactiveChildrenFallsBackToTheSceneAndClears()
        {
            GameObject panel = Node("panel");
            GameObject hidden = Node("hidden", panel);
            GameObject label = Node("label", hidden);
            label.AddComponent<Text>();
            hidden.SetActive(false);
            GameObject elsewhere = Node("node getter elsewhere");
            NodeGetter getter = new NodeGetter();

            getter.InitGameObjectCacheDic(panel);

            Assert.Same(panel, getter.GetRootNode());
            Assert.Same(hidden, getter.GetChild("hidden"));
            Assert.Same(label.GetComponent<Text>(), getter.GetComponentInViewChildNode<Text>("label"));
            // One Text, the label's, found under the inactive hidden node.
            Assert.Single(getter.GetComponentsInViewChildNode<Text>("hidden"));
            Assert.Same(elsewhere, getter.GetChild("node getter elsewhere"));
            // A miss is cached, so an object made later under that name is not seen.
            Assert.Null(getter.GetChild("node getter late"));
            Node("node getter late");
            Assert.Null(getter.GetChild("node getter late"));

            getter.ClearNodes();
            Assert.Null(getter.GetRootNode());
            getter.InitGameObjectCacheDic(panel);
            // ClearNodes dropped the cached miss along with the root, so a fresh init sees the
            // late object.
            Assert.NotNull(getter.GetChild("node getter late"));
        }

        [Fact]
        public void UnityObjectPoolReusesGrowsClearsToInitCountAndRefusesForeignObjects()
        {
            GameObject prefab = Node("bullet");
            List<string> calls = new List<string>();
            UnityObjectPool<GameObject> pool = new UnityObjectPool<GameObject>(1, prefab,
                o => calls.Add("init"), o => calls.Add("clear"), o => o.SetActive(true), o => o.SetActive(false));
            // The pool creates its init count of one object at construction.
            Assert.Equal(1, pool.TotalObjectCount);

            GameObject first = pool.GetFreeObject();
            GameObject second = pool.GetFreeObject();
            // The second and third requests each grow the pool, bringing it to three.
            GameObject third = pool.GetFreeObject();
            Assert.Equal(3, pool.TotalObjectCount);
            Assert.Equal(3, new HashSet<GameObject> { first, second, third }.Count);

            pool.SetFreeObject(first);
            Assert.False(first.activeSelf);
            // The freed object is handed out again.
            Assert.Same(first, pool.GetFreeObject());

            // Two free items side by side both go; the one in use stays.
            pool.SetFreeObject(second);
            pool.SetFreeObject(third);
            pool.Clear();
            // Clear destroys the free objects down to the init count; first, still in use, is
            // kept.
            Assert.Equal(1, pool.TotalObjectCount);
            Assert.True(second == null && third == null);
            // Throws for an object the pool never handed out; Assert.Throws needs exactly
            // Exception, not a subclass.
            Assert.Throws<Exception>(() => pool.SetFreeObject(prefab));

            pool.Dispose();
            Assert.Equal(0, pool.TotalObjectCount);
            Assert.True(first == null);
            // Three inits for the three objects made, and three clears: second and third in Clear,
            // first in Dispose.
            Assert.Equal(new[] { "init", "init", "init", "clear", "clear", "clear" }, calls);
        }

        [Fact]
        public void AnimEntityPlaysByIdCountsFramesAndPausesWithStop()
        {
            // Frame counts come from this rate: the 2 second attack clip has 2*30 = 60 frames.
            Application.targetFrameRate = 30;
            GameObject hero = Node("hero");
            Animator animator = hero.AddComponent<Animator>();
            AnimationClip idle = new AnimationClip { name = "1", length = 1f, isLooping = true };
            AnimationClip attack = new AnimationClip { name = "2", length = 2f, isLooping = false };
            AnimationClip zero = new AnimationClip { name = "0", length = 1f };
            animator.runtimeAnimatorController = new RuntimeAnimatorController(idle, attack, zero);
            AnimEntity entity = new AnimEntity();
            entity.Init(hero);

            // Clips are picked by name, so id 2 plays the clip named 2.
            entity.Play(2);
            Assert.Same(attack, entity.GetCurrentClipInfo());
            Assert.Equal(60, entity.TotalFrames);
            Assert.False(entity.IsLoop);

            // Four 0.25 second frames make 1 second of the 2 second clip, which gives 0.5 and
            // frame 1*30 = 30.
            Frames(4, 0.25f);
            Assert.Equal(0.5f, entity.NormalizeTime, 4);
            Assert.Equal(30, entity.CurFrame);

            entity.SetTimeScale(2);
            // Stop with the time scale at 2 pauses the clip: the next two frames leave the time at
            // 0.5.
            entity.Stop();
            Frames(2, 0.25f);
            Assert.Equal(0.5f, entity.NormalizeTime, 4);
            // A second Stop resumes play; one 0.25 second frame at scale 2 adds 0.5 second, so the
            // time is 1.5/2 = 0.75.
            entity.Stop();
            Frames(1, 0.25f);
            Assert.Equal(0.75f, entity.NormalizeTime, 4);

            // Play(0) is expected to change neither the clip nor its time, though a clip named 0
            // exists.
            entity.Play(0);
            Assert.Same(attack, entity.GetCurrentClipInfo());
            Assert.Equal(0.75f, entity.NormalizeTime, 4);

            // Switching clips restarts at frame 0 with the new clip's looping flag.
            entity.Play(1);
            Assert.Same(idle, entity.GetCurrentClipInfo());
            Assert.True(entity.IsLoop);
            Assert.Equal(0, entity.CurFrame);

            RuntimeAnimatorController other = new RuntimeAnimatorController();
            entity.SetAnimatorController(other);
            Assert.Same(other, animator.runtimeAnimatorController);
        }
    }
}
