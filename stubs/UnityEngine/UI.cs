// Stand-in for Unity's UI, TextMeshPro, Cinemachine and Collections packages: the events, widgets and
// settings that the scripts use, and the empty namespaces that they import.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            foreach (var call in listeners.ToList())
            {
                call();
            }
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => listeners.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (var call in listeners.ToList())
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent : UnityEvent
        {
        }
    }

    public class Slider : MonoBehaviour
    {
        /// <summary>
        /// Unlike Unity's Slider, which clamps value to its minValue to maxValue range (0 to 1 by
        /// default), this field takes any number.
        /// </summary>
        public float value;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text = "";
    }

    public class TMP_InputField : MonoBehaviour
    {
        public string text = "";
        public SubmitEvent onEndEdit = new SubmitEvent();

        public class SubmitEvent : UnityEvent<string>
        {
        }
    }
}

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public Transform Follow;
    }
}

namespace Unity.Collections
{
    public enum NativeLeakDetectionMode
    {
        Enabled,
        EnabledWithStackTrace
    }

    public static class NativeLeakDetection
    {
        public static NativeLeakDetectionMode Mode = NativeLeakDetectionMode.Enabled;
    }
}

namespace UnityEngine.PlayerLoop { }
namespace UnityEngine.UIElements { }
namespace UnityEngine.Android { }
namespace UnityEngine.Networking.Types { }
namespace UnityEngine.Playables { }
namespace UnityEngine.Serialization { }
