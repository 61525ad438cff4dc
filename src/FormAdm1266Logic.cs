using System;
using System.Windows.Forms;

using WeifenLuo.WinFormsUI.Docking;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Dockable panel with the logic view over the project's ADM1266 logic. Each logic tree grows
    /// from an output: the links add a new output, and the view's context menu adds inputs, gates
    /// and outputs to the selected logic.
    /// </summary>
    public partial class FormAdm1266Logic : DockContent
    {
        public FormAdm1266Logic()
        {
            InitializeComponent();
            HideOnClose = true;

            // With nothing to attach to, the view's menu adds nothing; a new tree starts here.
            llAddPdioOutput.LinkClicked += (s, e) => { logicScrollView.LogicView.AddLogic(null, Adm1266LogicType.PdioGpioOutput); };
            llAddSignalOutput.LinkClicked += (s, e) => { logicScrollView.LogicView.AddLogic(null, Adm1266LogicType.SignalOutput); };
            llAddVarOutput.LinkClicked += (s, e) => { logicScrollView.LogicView.AddLogic(null, Adm1266LogicType.VarOutput); };
        }
    }
}
