// Stand-ins for the packages and services the scripts name: SceneManagement, Audio mixer, Advertisements,
// Purchasing, Analytics, LeanTween and the Standard Assets. Not the real packages: plain replacements that
// keep what the scripts set, so the game runs here without the engine, an ad network or a store.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Action build;
        public int buildIndex { get; internal set; }
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<int, Scene> scenes = new Dictionary<int, Scene>();
        internal static Scene active;
        /// <summary>Stand-in: registers a scene of the build by index and name; build creates its objects.</summary>
        public static void AddScene(int buildIndex, string name, Action build) { scenes[buildIndex] = new Scene { buildIndex = buildIndex, name = name, build = build }; }
        public static Scene GetActiveScene() { return active; }
        /// <summary>Loads at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex) { Engine.sceneToLoad = sceneBuildIndex; }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            AsyncOperation op = new AsyncOperation { scene = sceneBuildIndex };
            Engine.loading.Add(op);
            return op;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        public readonly Dictionary<string, float> values = new Dictionary<string, float>();
        /// <summary>Stand-in: the snapshot last transitioned to.</summary>
        public AudioMixerSnapshot snapshot;
        /// <summary>
        /// Always reports success and stores any name, while Unity's SetFloat returns false for a
        /// parameter the mixer does not expose.
        /// </summary>
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer;
        /// <summary>
        /// Switches at once and ignores timeToReach, where Unity blends to the snapshot over that
        /// time.
        /// </summary>
        public void TransitionTo(float timeToReach) { audioMixer.snapshot = this; }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }
    public class ShowOptions { public Action<ShowResult> resultCallback; }

    /// <summary>Stand-in for the ad network: always ready; Show plays the ad to its end at once.</summary>
    public static class Advertisement
    {
        public static bool isShowing { get; private set; }
        public static bool IsReady(string placementId) { return true; }
        public static void Show(string placementId, ShowOptions showOptions)
        {
            isShowing = true;
            Console.WriteLine("Advertisement: " + placementId + " plays");
            isShowing = false;
            showOptions?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}

namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public class ProductDefinition { public string id { get; internal set; } }
    public class Product { public ProductDefinition definition { get; internal set; } }

    /// <summary>Stand-in for the store's purchase button: a click asks the store, which answers unpaid
    /// (PaymentDeclined). Only a test's own call to ProcessPurchase completes a purchase.</summary>
    public class IAPButton : MonoBehaviour
    {
        public class OnPurchaseCompletedEvent : UnityEvent<Product> { }
        public class OnPurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason> { }
        public string productId;
        public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();
        public OnPurchaseFailedEvent onPurchaseFailed = new OnPurchaseFailedEvent();

        Product product { get { return new Product { definition = new ProductDefinition { id = productId } }; } }
        void Start() { GetComponent<UI.Button>().onClick.AddListener(PurchaseProduct); }
        void PurchaseProduct() { onPurchaseFailed.Invoke(product, PurchaseFailureReason.PaymentDeclined); }
        public void ProcessPurchase() { onPurchaseComplete.Invoke(product); }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    /// <summary>Stand-in for the analytics service: prints each event.</summary>
    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Console.WriteLine("Analytics: " + customEventName + " " + string.Join(", ", eventData.Select(d => d.Key + "=" + d.Value)));
            return AnalyticsResult.Ok;
        }
    }
}

namespace CreativeSpore.LeanTweenExt
{
    /// <summary>Stand-in for LeanTween: linear tweens advanced once a frame; onComplete at the end.</summary>
    public class LTDescr
    {
        internal GameObject target;
        internal float time, elapsed;
        internal Action<float> apply;
        internal float from, to = 1f;
        Action onComplete;
        Action<float> onUpdate;

        public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
        public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }
        public LTDescr setEaseInOutBounce() { return this; }
        public LTDescr setEaseInSine() { return this; }
        public LTDescr setLoopOnce() { return this; }

        internal bool Advance()
        {
            if (!(target is null) && target == null) return false;
            elapsed += Time.deltaTime;
            float t = time <= 0 ? 1f : Mathf.Clamp01(elapsed / time);
            apply?.Invoke(t);
            onUpdate?.Invoke(from + (to - from) * t);
            if (t < 1f) return true;
            onComplete?.Invoke();
            return false;
        }
    }

    public static class LeanTween
    {
        static readonly List<LTDescr> tweens = new List<LTDescr>();

        static LeanTween() { Engine.LateFrame += Advance; }

        static LTDescr Add(GameObject target, float time, Action<float> apply)
        {
            LTDescr d = new LTDescr { target = target, time = time, apply = apply };
            tweens.Add(d);
            return d;
        }

        static void Advance()
        {
            foreach (LTDescr d in tweens.ToArray()) if (!d.Advance()) tweens.Remove(d);
        }

        public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
        {
            Vector3 from = gameObject.transform.localScale;
            return Add(gameObject, time, t => gameObject.transform.localScale = Vector3.Lerp(from, to, t));
        }

        public static LTDescr moveY(GameObject gameObject, float to, float time)
        {
            float from = gameObject.transform.position.y;
            return Add(gameObject, time, t => { Vector3 p = gameObject.transform.position; p.y = from + (to - from) * t; gameObject.transform.position = p; });
        }

        public static LTDescr color(GameObject gameObject, Color to, float time)
        {
            Material m = gameObject.GetComponent<MeshRenderer>().materials[0];
            Color from = m.color;
            return Add(gameObject, time, t => m.color = Color.Lerp(from, to, t));
        }

        public static LTDescr value(float from, float to, float time)
        {
            LTDescr d = Add(null, time, null);
            d.from = from;
            d.to = to;
            return d;
        }
    }
}

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static float GetAxis(string name) { return axes.TryGetValue(name, out float v) ? v : 0f; }
        /// <summary>The virtual joystick or tilt sets its axis here.</summary>
        public static void SetAxis(string name, float value) { axes[name] = value; }
    }

    /// <summary>
    /// Only holds the offset and reads no tilt; the Standard Assets TiltInput turns the device's
    /// tilt into an axis value each frame.
    /// </summary>
    public class TiltInput : MonoBehaviour { public float centreAngleOffsetY; }
}

namespace UnityStandardAssets.Utility
{
    /// <summary>
    /// Empty here; the Standard Assets script of this name stops its particle systems and destroys
    /// its object after a while.
    /// </summary>
    public class ParticleSystemDestroyer : MonoBehaviour { }
}
