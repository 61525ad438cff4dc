/*
 * Supplies a UI Automation peer whose automation id and name can come from delegates set by the
 * caller. When no name delegate is set, the name is built from the visible text found under the
 * owner element.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;

namespace Super_Sequencer_Designer
{
	public class ContentAutomationPeer: FrameworkElementAutomationPeer
	{
		public ContentAutomationPeer(FrameworkElement owner): base(owner)
		{
		}

		public Func<string> AutomationIdCallBack { get; set; }
		public Func<string> NameCallBack { get; set; }

		protected override string GetAutomationIdCore()
		{
			if(AutomationIdCallBack != null)
			{
				return AutomationIdCallBack();
			}

			return base.GetAutomationIdCore();
		}

		protected override string GetNameCore()
		{
			if(NameCallBack != null)
			{
				return NameCallBack();
			}

			return GetText(Owner);
		}

		/// <summary>
		/// Collects text recursively. A visible TextBlock, TextBox or Label gives its own text. Any
		/// other visible element gives the trimmed, non-empty texts of its visual children. A
		/// hidden or collapsed element gives an empty string. The pieces are joined with single
		/// spaces, so children "Run" and "Step 2" give "Run Step 2".
		/// </summary>
		private static string GetText(UIElement element)
		{
			var nameStrings = new List<string>();

			if(element.Visibility == Visibility.Visible)
			{
				if(element is TextBlock)
				{
					var textBlock = element as TextBlock;
					nameStrings.Add(textBlock.Text);
				}
				else if(element is TextBox)
				{
					var textBox = element as TextBox;
					nameStrings.Add(textBox.Text);
				}
				else if(element is Label)
				{
					var label = element as Label;
					nameStrings.Add(label.Content.ToString());
				}
				else
				{
					var count = VisualTreeHelper.GetChildrenCount(element);

					for(int i = 0; i < count; i++)
					{
						var uiElement = VisualTreeHelper.GetChild(element, i) as UIElement;

						if(uiElement != null)
						{
							var text = GetText(uiElement).Trim();

							if(!string.IsNullOrEmpty(text))
							{
								nameStrings.Add(text);
							}
						}
					}
				}
			}

			return string.Join(" ", nameStrings.ToArray());
		}
	}
}
