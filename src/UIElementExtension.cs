/*
 * Calls UIElement's protected CreateAutomationPeer through reflection, so outside code can get the
 * peer that the element's own type would create.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Reflection;

namespace Super_Sequencer_Designer
{
    public static class UIElementExtension
    {
        public static AutomationPeer CreateAutomationPeer(this UIElement uiElement)
        {
            return uiElement.GetType().GetMethod("CreateAutomationPeer", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(uiElement, null) as AutomationPeer;
        }
    }
}
