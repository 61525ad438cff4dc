using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using WeifenLuo.WinFormsUI.Docking;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Build Sequence (ADM1266): the states of the selected sequence, their actions in
    /// Adm1266ActionView, and the errors of the last sequence compile, each against the state it
    /// names.
    /// </summary>
    public partial class FormAdm1266Sequence : DockContent
    {
        /// <summary>
        /// One error of ClassCompiler.Adm1266SequenceCompileError, with the step it is in (null
        /// when it names none).
        /// </summary>
        private class CompileError
        {
            public DataSetPrj.Adm1266StepRow StepRow;
            public string Message;

            public override string ToString()
            {
                return (StepRow == null || !ClassStatic.IsActive(StepRow) ? string.Empty : StepRow.Name + ": ") + Message;
            }
        }

        public FormAdm1266Sequence()
        {
            InitializeComponent();
            HideOnClose = true;

            pnlHeader.BackColor = ClassStatic.MENU_BG_COLOR;

            ClassStatic.ApplyUnifiedStyle(dgvSteps);
            dgvSteps.ColumnHeadersHeight = (int)(30.0 * ClassStatic.DpiScaler);
            dgvSteps.AutoGenerateColumns = false;

            dgvSteps.AddBoundColumn<DataGridViewTextBoxColumn>(ClassObjectProperty.Adm1266Step_Name.DisplayName, ClassObjectProperty.Adm1266Step_Name.Name, true)
                .AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

            // A break point is on when its column is not 0, as the debugger reads it.
            DataGridViewCheckBoxColumn bpColumn = dgvSteps.AddBoundColumn<DataGridViewCheckBoxColumn>(ClassObjectProperty.Adm1266Step_BP.DisplayName, ClassObjectProperty.Adm1266Step_BP.Name, true);
            bpColumn.TrueValue = 1;
            bpColumn.FalseValue = 0;
            bpColumn.Width = 70;

            dgvSteps.SelectionChanged += (s, e) => { actionView.StepRow = SelectedStepRow; };
            // States with an error of the last compile are shown in red.
            dgvSteps.CellFormatting += (s, e) =>
            {
                var stepRow = StepRowAt(e.RowIndex);
                if (stepRow != null && lbErrors.Items.Cast<CompileError>().Any(err => err.StepRow == stepRow))
                {
                    e.CellStyle.ForeColor = Color.Red;
                    e.CellStyle.SelectionForeColor = Color.Red;
                }
            };

            llAddStep.LinkClicked += (s, e) =>
            {
                var seqRow = SequenceRow;
                if (seqRow == null)
                {
                    return;
                }
                var stepRow = ClassStatic.DbWrapper.DsPrj.Adm1266Step.AddStepRow(seqRow);
                SelectStep(stepRow);
            };
            llRemoveStep.LinkClicked += (s, e) =>
            {
                var stepRow = SelectedStepRow;
                // The last state stays: a sequence starts from its first state.
                if (stepRow == null || stepRow.Adm1266SequenceRow.GetAdm1266StepRows().Length <= 1)
                {
                    return;
                }
                actionView.StepRow = null;
                ClassStatic.DbWrapper.DsPrj.Adm1266Step.RemoveStepRow(stepRow);
            };

            lbErrors.SelectedIndexChanged += (s, e) =>
            {
                var error = lbErrors.SelectedItem as CompileError;
                if (error != null && error.StepRow != null)
                {
                    SelectStep(error.StepRow);
                }
            };

            ClassCompiler.BeginAdm1266SequenceCompile += (s, e) =>
            {
                // A cell still being edited is committed, so the compile reads it.
                dgvSteps.EndEdit();
                lbErrors.Items.Clear();
                dgvSteps.Invalidate();
            };
            ClassCompiler.Adm1266SequenceCompileError += (s, e) =>
            {
                lbErrors.Items.Add(new CompileError() { StepRow = GetStepRow(e.Target), Message = e.Message });
                dgvSteps.Invalidate();
            };

            ClassStatic.DbWrapper.projectOpened += LoadSequence;
            ClassStatic.DbWrapper.projectRecovered += LoadSequence;
            ClassStatic.DbWrapper.projectClosing += () =>
            {
                actionView.StepRow = null;
                dgvSteps.DataSource = null;
                lbErrors.Items.Clear();
            };
        }

        /// <summary>
        /// The sequence whose states are shown: the one the user selected.
        /// </summary>
        private DataSetPrj.Adm1266SequenceRow SequenceRow
        {
            get { return ClassStatic.DbWrapper.DsPrj == null ? null : ClassStatic.DbWrapper.DsPrj.Adm1266Sequence.UserSelectedSeq; }
        }

        private DataSetPrj.Adm1266StepRow SelectedStepRow
        {
            get { return dgvSteps.CurrentBoundRow<DataSetPrj.Adm1266StepRow>(); }
        }

        private DataSetPrj.Adm1266StepRow StepRowAt(int rowIndex)
        {
            if (rowIndex < 0 || rowIndex >= dgvSteps.Rows.Count)
            {
                return null;
            }
            var rowView = dgvSteps.Rows[rowIndex].DataBoundItem as DataRowView;
            return rowView == null ? null : rowView.Row as DataSetPrj.Adm1266StepRow;
        }

        private void SelectStep(DataSetPrj.Adm1266StepRow stepRow)
        {
            foreach (DataGridViewRow row in dgvSteps.Rows)
            {
                if (StepRowAt(row.Index) == stepRow)
                {
                    dgvSteps.CurrentCell = row.Cells[0];
                    return;
                }
            }
        }

        private void LoadSequence()
        {
            actionView.StepRow = null;
            lbErrors.Items.Clear();
            var seqRow = SequenceRow;
            dgvSteps.DataSource = seqRow == null ? null
                : new DataView(ClassStatic.DbWrapper.DsPrj.Adm1266Step, "SequenceId = " + seqRow.Id, "Order", DataViewRowState.CurrentRows);
            actionView.StepRow = SelectedStepRow;
        }

        /// <summary>
        /// The step an error's target is in: the target itself, the step of the action, or the
        /// step of the action that holds the rule. Null for none, or for rows the compiler made
        /// that are in no table.
        /// </summary>
        private static DataSetPrj.Adm1266StepRow GetStepRow(object target)
        {
            var ruleRow = target as DataSetPrj.Adm1266RuleRow;
            var actionRow = ruleRow != null ? ruleRow.GetOwnerActionRow() : target as DataSetPrj.Adm1266ActionRow;
            var stepRow = actionRow == null ? null : actionRow.GetOwnerStepRow();
            return stepRow ?? target as DataSetPrj.Adm1266StepRow;
        }
    }
}
