/*
 * Hosts one RaldarenLogicView, created with the viewer, as the content of a WPF ScrollViewer, and
 * exposes it through LogicView.
 */
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using Super_Sequencer_Designer;

namespace Super_Sequencer_Designer
{
	public class RaldarenLogicScrollView : System.Windows.Controls.ScrollViewer
	{
		RaldarenLogicView logicView = new RaldarenLogicView();
		public RaldarenLogicScrollView()
		{
			Content = logicView;
			logicView.Focus();
		}

		public RaldarenLogicView LogicView
		{
			get { return logicView; }
		}
	}


}
