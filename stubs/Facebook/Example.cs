// Stand-in for the Facebook SDK example scenes (ConsoleBase, MenuBase): not the package itself; only the members this project calls.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity.Example
{
    /// <summary>
    /// Immediate-mode console. Host API: Pressed (labels of the buttons the user presses; a label is
    /// used up by the GUI pass that draws its button), LastResponse and Status (what the last SDK
    /// answer was).
    /// </summary>
    public class ConsoleBase : MonoBehaviour
    {
        public static readonly HashSet<string> Pressed = new HashSet<string>();

        public string LastResponse { get; protected set; }
        public string Status { get; protected set; }

        protected bool Button(string label)
        {
            return Pressed.Remove(label);
        }
    }

    /// <summary>A menu page: each GUI pass (OnGUI, callable by the host) draws it through GetGui.</summary>
    public abstract class MenuBase : ConsoleBase
    {
        protected abstract void GetGui();

        public void OnGUI()
        {
            GetGui();
        }

        protected void HandleResult(IResult result)
        {
            if (result == null)
            {
                Status = "Null";
                LastResponse = "";
            }
            else if (!string.IsNullOrEmpty(result.Error))
            {
                Status = "Error";
                LastResponse = result.Error;
            }
            else if (result.Cancelled)
            {
                Status = "Cancelled";
                LastResponse = result.RawResult;
            }
            else if (!string.IsNullOrEmpty(result.RawResult))
            {
                Status = "Success";
                LastResponse = result.RawResult;
            }
            else
            {
                Status = "Empty";
                LastResponse = "";
            }
            Debug.Log("Facebook result " + Status + ": " + LastResponse);
        }
    }
}
