// Stand-in for UnityEngine.EventSystems.EventSystem and EventTrigger: the current event system and its selection.
namespace UnityEngine.EventSystems
{
    /// <summary>Holds the selected UI object; `current` is the most recently enabled event system.</summary>
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected)
        {
            currentSelectedGameObject = selected;
        }

        private void OnEnable()
        {
            current = this;
        }

        private void OnDisable()
        {
            if (ReferenceEquals(current, this))
            {
                current = null;
            }
        }
    }

    /// <summary>Routes UI pointer events to scene callbacks; a plain marker here.</summary>
    public class EventTrigger : MonoBehaviour
    {
    }
}
