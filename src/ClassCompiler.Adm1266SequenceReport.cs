/*
 * Produces two kinds of output for the ADM1266 sequence: one memory-load script per device and an
 * HTML report of the user-selected sequence. GenerateAdm1266MacFiles turns each device's row of
 * the compiled byte table into __writeMemory32 lines. The report path runs Dump1266SequenceHtml,
 * which builds a Graphviz DOT graph of steps and their goto edges, pipes it to the Graphviz
 * executable for SVG, and appends a text section per step. Links in both directions rely on shared
 * anchor ids: graph nodes use node_<name> and step sections use state_<name>. The events and the
 * error argument class let callers observe compilation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace Super_Sequencer_Designer
{
	/// <summary>
	/// Generates output files.
	/// </summary>
	public partial class ClassCompiler
	{
		/// <summary>
		/// Occurs when compilation of the ADM1260 sequence has begun.
		/// </summary>
		public static event EventHandler BeginAdm1260SequenceCompile = delegate { };

		/// <summary>
		/// Occurs when compilation of the ADM1260 sequence has ended.
		/// This includes both success and failures.
		/// </summary>
		public static event EventHandler EndAdm1260SequenceCompile = delegate { };

		/// <summary>
		/// Occurs when an Adm1266SequenceCompileError is raised.
		/// </summary>
		public static event Adm1266SequenceCompileErrorHandler Adm1266SequenceCompileError = delegate { };

		/// <summary>
		/// Occurs when compilation of the ADM1266 sequence has begun.
		/// </summary>
		public static event EventHandler BeginAdm1266SequenceCompile = delegate { };

		/// <summary>
		/// Occurs when compilation of the ADM1266 sequence has ended.
		/// This includes both success and failures.
		/// </summary>
		public static event EventHandler EndAdm1266SequenceCompile = delegate { };

		/// <summary>
		/// Defines the arguments of Adm1266SequenceCompileError.
		/// </summary>
		public class Adm1266SequenceCompileErrorEventArgs : EventArgs
		{
			/// <summary>
			/// Holds the object the error refers to; set only by the constructor and exposed
			/// read-only through Target.
			/// </summary>
			private object m_target;
			private string m_message;

			/// <summary>
			/// Constructor.
			/// </summary>
			/// <param name="target">The target object which caused the error</param>
			/// <param name="message">The error message</param>
			public Adm1266SequenceCompileErrorEventArgs(
				object target,
				string message)
			{
				m_target = target;
				m_message = message;
			}

			/// <summary>
			/// Gets the error target.
			/// </summary>
			public object Target
			{
				get { return m_target; }
			}

			/// <summary>
			/// Gets the message.
			/// </summary>
			public string Message
			{
				get { return m_message; }
			}
		}

		/// <summary>
		/// Writes one .mac file per device row in the project, next to the project file; nothing is
		/// written when the project file does not exist. Row i of seq belongs to device i: its
		/// first three bytes hold the data length and the data starts at index 3. If a file cannot
		/// be created, the error is shown and the loop moves on to the next device.
		/// </summary>
		private static void GenerateAdm1266MacFiles(byte[,] seq)
		{
			DataSetPrj dsprj = ClassStatic.DbWrapper.DsPrj;
			for (int i = 0; i < dsprj.Device.Count; i++)
			{
				if (File.Exists(dsprj.Project.First().ProjectFile))
				{
					var path = Path.GetDirectoryName(dsprj.Project.First().ProjectFile) + "\\" + Path.GetFileNameWithoutExtension(dsprj.Project.First().ProjectFile) + "-device@" +
						(dsprj.Device[i].I2C_ADDRESS).ToString("X2") + ".mac";
					StreamWriter sw;
					try
					{
						sw = File.CreateText(path);
					}
					catch (Exception e)
					{
						AppMessage.Raise(AppMessageType.InstantError, e.Message);
						continue;
					}
					sw.WriteLine("execUserPreload()");
					sw.WriteLine("{");
					sw.WriteLine("/* Sequence Configuration */");

					// The length is a little-endian 24-bit byte count, e.g. bytes 0x0A, 0x00, 0x00
					// give 10.
					int Length = (seq[i, 0] + (seq[i, 1] << 8) + (seq[i, 2] << 16));
					// Rounds the byte count up to whole 32-bit words: 10 bytes give 2 + 1 = 3
					// words, while 8 bytes give exactly 2.
					int iter = (Length >> 2) + (((Length & 3) > 0) ? 1 : 0);
					for (int j = 0; j < iter; j++)
					{
						// Packs four bytes little-endian starting at index 3 + 4j. All four are
						// read even for a final partial word, so the row must reach index 3 + 4 *
						// iter - 1.
						UInt32 tmp = (UInt32)(seq[i, (j * 4) + 3] + (seq[i, (j * 4) + 4] << 8) + (seq[i, (j * 4) + 5] << 16) + (seq[i, (j * 4) + 6] << 24));
						// Word j goes to 0x1c000 + 4j, so the third word (j = 2) lands at 0x1c008.
						UInt32 addr = (UInt32)(0x1c000 + (j * 4));
						// Each line gives the value first and the address second, both as eight
						// hex digits.
						sw.WriteLine("__writeMemory32(0x" + tmp.ToString("X8") + ", 0x" + addr.ToString("X8") + ", \"Memory\");");
					}

					// These blocks are fixed text and are written identically for every device,
					// independent of seq.
					sw.WriteLine("/* IDB Configuration */");
					sw.WriteLine("__writeMemory32(0x01c01c14, 0x0001b000, \"Memory\");");
					sw.WriteLine("__writeMemory32(0x07070010, 0x0001b004, \"Memory\");");

					sw.WriteLine("/* SFD Configuration */");
					sw.WriteLine("__writeMemory32(0x00aa00c3, 0x0001b008, \"Memory\");");
					sw.WriteLine("__writeMemory32(0x00000055, 0x0001b00c, \"Memory\");");
					sw.WriteLine("__writeMemory32(0x00000000, 0x0001b010, \"Memory\");");
					sw.WriteLine("__writeMemory32(0x00000000, 0x0001b014, \"Memory\");");
					sw.WriteLine("__writeMemory32(0x00000000, 0x0001b018, \"Memory\");");
					sw.WriteLine("__writeMemory32(0x00000000, 0x0001b01c, \"Memory\");");
					sw.WriteLine("__writeMemory32(0x00aa00c3, 0x0001b020, \"Memory\");");
					sw.WriteLine("__writeMemory32(0x00000055, 0x0001b024, \"Memory\");");
					sw.WriteLine("__writeMemory32(0x00000000, 0x0001b028, \"Memory\");");
					sw.WriteLine("__writeMemory32(0x00000000, 0x0001b02c, \"Memory\");");
					sw.WriteLine("__writeMemory32(0x00000000, 0x0001b030, \"Memory\");");
					sw.WriteLine("__writeMemory32(0x00000000, 0x0001b034, \"Memory\");");
					sw.WriteLine("__writeMemory32(0x00000000, 0x0001b038, \"Memory\");");
					sw.WriteLine("__writeMemory32(0x00000000, 0x0001b03c, \"Memory\");");
					sw.WriteLine("__writeMemory32(0x00000000, 0x0001b040, \"Memory\");");
					sw.WriteLine("__writeMemory32(0x00000000, 0x0001b044, \"Memory\");");
					sw.WriteLine("__writeMemory32(0x00000000, 0x0001b048, \"Memory\");");
					sw.WriteLine("__writeMemory32(0x00000000, 0x0001b04c, \"Memory\");");
					sw.WriteLine("__writeMemory32(0x00000000, 0x0001b050, \"Memory\");");
					sw.WriteLine("__writeMemory32(0x00000000, 0x0001b054, \"Memory\");");
					sw.WriteLine("__writeMemory32(0x00000000, 0x0001b058, \"Memory\");");
					sw.WriteLine("__writeMemory32(0x00000000, 0x0001b05c, \"Memory\");");
					sw.WriteLine("__writeMemory32(0x00000000, 0x0001b060, \"Memory\");");
					sw.WriteLine("__writeMemory32(0x00000000, 0x0001b064, \"Memory\");");
					sw.WriteLine("__writeMemory32(0x00000000, 0x0001b068, \"Memory\");");
					sw.WriteLine("__writeMemory32(0x00000000, 0x0001b06c, \"Memory\");");
					
					sw.WriteLine("/* PDIO Configuration */");
					sw.WriteLine("__writeMemory32(0x20062006, 0x0001b070, \"Memory\");");
					sw.WriteLine("__writeMemory32(0x20062006, 0x0001b074, \"Memory\");");
					sw.WriteLine("__writeMemory32(0x20062006, 0x0001b078, \"Memory\");");
					sw.WriteLine("__writeMemory32(0x00002006, 0x0001b07c, \"Memory\");");
					sw.WriteLine("__writeMemory32(0x00000000, 0x0001b080, \"Memory\");");
					sw.WriteLine("__writeMemory32(0x00000000, 0x0001b084, \"Memory\");");
					sw.WriteLine("__writeMemory32(0x00000000, 0x0001b088, \"Memory\");");
					sw.WriteLine("__writeMemory32(0x00000000, 0x0001b08c, \"Memory\");");

                    sw.WriteLine("}");
					sw.Close();
				}
			}
		}

		/// <summary>
		/// Dumps the Adm1266 sequence html file if possible.
		/// </summary>
		/// <returns>Whether it is success or not.</returns>
		public static bool Dump1266SequenceHtml()
		{
			// Writes the report only when a Graphviz executable path is known and the project file
			// exists. Any existing report is deleted first; if the user cancels the retry prompt,
			// nothing is written and false is returned.
			var exePath = GraphvizExePath();
			bool graphvizService = exePath != string.Empty;
			var outputDir = GetOutputDir();
			if (outputDir != null && graphvizService)
			{
				var outputHtm = Path.Combine(
					outputDir,
					Path.GetFileNameWithoutExtension(ClassStatic.DbWrapper.DsPrj.Project.First().ProjectFile) + ".htm");
				if (!DeleteFile(outputHtm))
				{
					return false;
				}

				var html = Generate1266SequenceHtml();
				File.WriteAllText(outputHtm, html);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Builds DOT text with one node per step of the user-selected sequence and one edge per
		/// distinct goto target; returns null when no project data set is loaded.
		/// </summary>
		private static string Get1266SequenceGraphDotFile()
		{
			var commadDictionary = new Dictionary<DataSetPrj.Adm1266StepRow, List<DataSetPrj.Adm1266ActionRow>>();
			var dataManager = ClassStatic.DbWrapper.DsPrj;
			if (dataManager == null)
			{
				return null;
			}

			foreach (var step in dataManager.Adm1266Sequence.UserSelectedSeq.GetOrderedStepRows())
			{
				// Only Goto actions become edges; every other action type appears only in the text
				// section.
				var gotoActionRows = step.GetAllActions().Where(r => r.ActionUIType == Adm1266ActionUIType.Goto);
				commadDictionary.Add(step, gotoActionRows.ToList());
			}

			var sb = new StringBuilder();
			sb.AppendLine("digraph \"\" {");
			sb.AppendLine("    node [shape=box style=rounded width=0 height=0 font=tahoma fontsize=8]");
			// Each node's id node_<name> is the target of the step headings' links, and its URL
			// jumps to the state_<name> anchor of that step's section.
			foreach (var step in commadDictionary.Keys)
			{
				sb.AppendFormat(
					"    \"{0}\" [id=\"node_{0}\" URL=\"#state_{0}\" label=\"{0}\"]",
					GetEncodedHtml(step.Name));
			}
            foreach (var step in commadDictionary.Keys)
			{
				// Numbers the gotos of one source step from 1, counting across all of its target
				// groups.
				var gotoActionIndex = 0;				
				// Groups the gotos by target step, so several gotos to one step share a single
				// edge. GroupBy keeps first-appearance order, so gotos A→B, A→C, A→B give edge B
				// labelled 1/2 and edge C labelled 3.
				var actionGroup = from s in commadDictionary[step] group s by s.SeqStepRow;
				foreach (var group in actionGroup.ToArray())
				{
					var actions = group.ToArray();
					// The counter is incremented inside the lambda; ToArray forces evaluation at
					// once, so numbering follows group order.
					var indexString = string.Join("/", actions.Select(t => ++gotoActionIndex).Select(n => n.ToString()).ToArray());
					sb.AppendFormat(
						"    \"{0}\" -> \"{1}\"[href=\"#node_{1}\"] [taillabel=\"{2}\"];\r\n",
						GetEncodedHtml(step.Name),
						GetEncodedHtml(actions.First().SeqStepRow.Name),
						indexString);
				}
			}

			sb.AppendLine("}");
			return sb.ToString();
		}

		/// <summary>
		/// Runs Graphviz with -Tsvg, feeding the DOT text through standard input and returning
		/// whatever it writes to standard output.
		/// </summary>
		private static string GenerateSvg(string dot)
		{
			var path = GraphvizExePath();
			var psi = new ProcessStartInfo
			{
				CreateNoWindow = true,
				FileName = path,
				Arguments = "-Tsvg",
				UseShellExecute = false,
				RedirectStandardInput = true,
				RedirectStandardOutput = true
			};
			var proc = new Process { StartInfo = psi };
			proc.Start();

			proc.StandardInput.WriteLine(dot);
			proc.StandardInput.WriteLine('\x1A');

			// All output is read before WaitForExit so the child cannot block on a full output
			// pipe while this side waits for it to exit.
			var svg = proc.StandardOutput.ReadToEnd();
			proc.WaitForExit();
			return svg;
		}

		/// <summary>
		/// Assembles the full page: styles, zoom script, slider, the SVG graph, and then one
		/// section per step, each followed by &lt;hr/&gt;.
		/// </summary>
		private static string Generate1266SequenceHtml()
		{
			var svg = GenerateSvg(Get1266SequenceGraphDotFile());
			var sb = new StringBuilder();
			foreach (var step in ClassStatic.DbWrapper.DsPrj.Adm1266Sequence.UserSelectedSeq.GetOrderedStepRows())
			{
				var stepHtml = Get1266StepHtml(step);
				sb.AppendLine(stepHtml);
				sb.Append("<hr/>");
			}

			// The class names here match the spans produced by the step, action and rule builders
			// below.
			var css = "<style>" +
			"body { font-family: \"Consolas\"; font-size:0.8em } " +
			"a { text-decoration:none; color: green } " +
			".step { font-size:1.2em; font-weight: bold } " +
			".group { font-size:1.2em; font-weight: bold; text-decoration:underline } " +
			".action { color: blue } " +
			".rule_seperator { color: blue} " +
			".error { color: red } }" +
			"</style>";

			// On load, the script records the SVG's original size and scales it by the slider's
			// percentage. The slider ranges from 1 to 100 and starts at 50, so an 800-pixel-wide
			// graph first shows at 400.
			var script = "<script language = \"javascript\">" +
				"String.prototype.format = function() {" +
				"var a = this;" +
				"for (k in arguments){" +
				"while (true){" +
				"var t = a.replace(\"{\" + k + \"}\", arguments[k]);" +
				"if (t == a){" +
				"break;" +
				"}" +
				"a = t;" +
				"}" +
				"}" +
				"return a;" +
				"};" +
				"window.onload = function() {" +
				"var svg = document.getElementsByTagName(\"svg\")[0];" +
				"var g = document.getElementById(\"graph0\");" +
				"var slider = document.getElementById(\"svg_slider\");" +
				"var w = svg.width.baseVal.value;" +
				"var h = svg.height.baseVal.value;" +
				"slider.oninput = function() {" +
				"svg.style.width = this.value * w / 100;" +
				"svg.style.height = this.value * h / 100;" +
				"};" +
				"slider.oninput();" +
				"};" +
				"</script>";

			return "<html>" +
				css +
				script +
				"<body> " +
				"<span style=\"font-size:1em; font-weight: bold\">Zoom:</span>" +
				"<br/>" +
				"<input id=\"svg_slider\" type=\"range\" min=\"1\" max=\"100\" value=\"50\" class=\"slider\">" +
				"<div>" + svg + "</div>" +
				sb.ToString() + "</body></html>";
		}

		/// <summary>
		/// The heading links back to the step's graph node and carries the state_&lt;name&gt; id
		/// that graph nodes and goto links point at. Only group rows that contain at least one
		/// action are rendered, separated by line breaks.
		/// </summary>
		private static string Get1266StepHtml(DataSetPrj.Adm1266StepRow stepRow)
		{
			var sb = new StringBuilder();
			var stepName = stepRow.Name;
			var stepHtml = "<a href=\"#node_" + GetEncodedHtml(stepName) + "\">" +
				"<span id=\"state_" + GetEncodedHtml(stepName) + "\" class=\"step\">" +
				GetEncodedHtml(stepName) + "</a></span><br/>";
			sb.AppendLine(stepHtml);

			sb.AppendLine(string.Join(
				"<br/>",
				stepRow.GetGroupActionRows()
					.Where(r => r.GetOrderedActionRows().Any())
					.Select(r => Get1266ActionHtml(r))
					.ToArray()));
			return sb.ToString();
		}

		/// <summary>
		/// Renders one action as HTML by dispatching on its UI type, recursing into child actions
		/// for groups and IF bodies. Types not handled here yield an empty string.
		/// </summary>
		private static string Get1266ActionHtml(DataSetPrj.Adm1266ActionRow actionRow)
		{
			if (actionRow.ActionUIType == Adm1266ActionUIType.Group)
			{
				string actionGroupName = string.Empty;
				StringBuilder sb = new StringBuilder();
				// Only Enter and Loop groups are rendered; any other group status drops the whole
				// group and its children.
				Adm1266ActionGroupType actionGroupType = (Adm1266ActionGroupType)actionRow.GroupStatus;
				if (actionGroupType == Adm1266ActionGroupType.Enter)
				{
					actionGroupName = "Enter";
				}
				else if (actionGroupType == Adm1266ActionGroupType.Loop)
				{
					actionGroupName = "Loop";
				}
				else
				{
					return string.Empty;
				}
				
				sb.Append("<span class=\"group\">" + actionGroupName + "</span><br/>");
				var actions = actionRow.GetOrderedActionRows().Select(r => Get1266ActionHtml(r)).ToArray();
				sb.AppendLine(string.Join("<br/>", actions));
				return sb.ToString();
			}

			if (actionRow.ActionUIType == Adm1266ActionUIType.EnableMultipleRail
				|| actionRow.ActionUIType == Adm1266ActionUIType.DisableMultipleRail)
			{
				var action = "ENABLE ";
				if (actionRow.ActionUIType == Adm1266ActionUIType.DisableMultipleRail)
				{
					action = "DISABLE ";
				}
				
				// Rails with an empty name show as the red [ ] placeholder.
				var rails = actionRow.GetOrderedActionRows().Select(r => GetDisplayTextHtml(r.RailName)).ToArray();
				var railString = string.Join(", ", rails);
				return "<span class=\"action\">" + action + "</span> " + railString;
			}

			if (actionRow.ActionUIType == Adm1266ActionUIType.EnableBlackBox)
			{
				return string.Format(
					"<span class=\"action\">{0}</span>{1}<sup>[{2}]</sup>",
					"ENABLE ",
					"BlackBox",
					actionRow.GetBlackBoxActionIndex());
			}

			if (actionRow.ActionUIType == Adm1266ActionUIType.Goto)
			{
				// GetGotoActionIndex is shown one-based, so index 0 displays as [1].
				int index = actionRow.GetGotoActionIndex() + 1;
				string stepName = actionRow.SeqStepRow == null ? string.Empty : actionRow.SeqStepRow.Name;
				string showText = GetDisplayTextHtml(stepName);
				// With a target step, the text becomes a link to that step's section; without one,
				// it stays the red placeholder.
				if (stepName != string.Empty)
				{
					showText = "<a href =\"#state_" + stepName + "\">" + stepName + "</a>";
				}
				
				return string.Format(
					"<span class=\"action\">{0}</span><sup>[{1}]</sup>&nbsp;{2}",
					"GOTO ".TrimEnd(),
					index,
					showText);
			}
			
			// Children marked ValidIsBelongToIf form the indented IF body. Only IfElse also lists
			// the remaining children under ELSE, so for other rule actions those children are not
			// shown.
			if (actionRow.IsRuleAction)
			{
				var rule = Get1266RuleHtml(actionRow.GetRuleRow());
				string html = "<span class=\"action\">IF </span> " + rule + "<br/>";
				var actionRows = actionRow.GetOrderedActionRows();
				var ifActionHtmlRange = from r in actionRows
							   where r.ValidIsBelongToIf
							   select "&nbsp;&nbsp;&nbsp;&nbsp;" + Get1266ActionHtml(r);
				html += string.Join("<br/>", ifActionHtmlRange.ToArray());

			   	if (actionRow.ActionUIType == Adm1266ActionUIType.IfElse)
				{
					html += "<br/><span class=\"action\">ELSE</span><br/>";
					var elseActionHtmlRange = from r in actionRows
							   where !r.ValidIsBelongToIf
							   select "&nbsp;&nbsp;&nbsp;&nbsp;" + Get1266ActionHtml(r);
		            html += string.Join("<br/>", elseActionHtmlRange.ToArray()) + "<br/>";
				}
				
				return html;
			}
			
			if (actionRow.ActionUIType == Adm1266ActionUIType.SetMultiplePdioGpio)
			{
				// Each pad appears as name = output text, the output text coming from OutputMaps
				// for the pad's status.
				var pdios = actionRow.GetOrderedActionRows().Select(
					r => GetDisplayTextHtml(r.PadUserName) + "&nbsp;=&nbsp;" + DesignerBase.OutputMaps[(Adm1266DigitalPadStatus)r.Output])
					.ToArray();
				// The pads are listed as name = output pairs, separated by commas.
				var pdioString = string.Join(", ", pdios);
				return "<span class=\"action\">SET </span> " + pdioString;
			}
			else if (actionRow.ActionUIType == Adm1266ActionUIType.SetMultipleSignal)
			{
				var signals = actionRow.GetOrderedActionRows().Select(
					r => GetDisplayTextHtml(r.RailName) + "&nbsp;=&nbsp;" + DesignerBase.OutputMaps[(Adm1266DigitalPadStatus)r.Output])
					.ToArray();
				var signalString = string.Join(", ", signals);
				return "<span class=\"action\">SET </span> " + signalString;
			}
			else if (actionRow.ActionUIType == Adm1266ActionUIType.SetTimer)
			{
				// Produces text such as SET T1 = 100 ms.
				return "<span class=\"action\">SET </span>" +
					GetDisplayTextHtml(actionRow.PadUserName)
					+ " = " + actionRow.TimerValue + " ms";
			}
			else if (actionRow.ActionUIType == Adm1266ActionUIType.SetVar)
			{
				// Shows the variable, the operator text looked up from VarActionOperators, and the
				// operand.
				return string.Format(
					"<span class=\"action\">{0}</span>{1} {2}&nbsp;{3}",
					"SET ",
					GetDisplayTextHtml(actionRow.PadUserName),
					DesignerBase.VarActionOperators[(Adm1266VarActionOperator)(int)actionRow.VarOperator],
					actionRow.VarOperand);
			}
			else if (actionRow.ActionUIType == Adm1266ActionUIType.StartTimer)
			{
				return "<span class=\"action\">START </span>" + GetDisplayTextHtml(actionRow.PadUserName);
			}
			else if (actionRow.ActionUIType == Adm1266ActionUIType.StopTimer)
			{
				return "<span class=\"action\">STOP </span>" + GetDisplayTextHtml(actionRow.PadUserName);
			}

			return string.Empty;
		}

		/// <summary>
		/// Renders a rule recursively by dispatching on its UI type; types not handled here yield
		/// an empty string.
		/// </summary>
		private static string Get1266RuleHtml(DataSetPrj.Adm1266RuleRow ruleRow)
		{
			var ruleType = ruleRow.RuleUIType;
			if (ruleType == Adm1266RuleUIType.Logic || ruleType == Adm1266RuleUIType.Monitor)
			{
				// Monitor rules always join with OR; Logic rules join with AND only when LogicFlag
				// is 0. For example, a Logic rule with flag 0 and children x and y gives (x AND
				// y).
				var logic = ruleType == Adm1266RuleUIType.Logic && ruleRow.LogicFlag == 0 ? " AND " : " OR ";
				// Stays as the red [ ] marker when the rule has no children.
				var error = "<span class=\"error\">[ ]</span>";
				var orderedRuleRows = ruleRow.GetOrderedRuleRows();
				if (orderedRuleRows.Any())
				{
					var htmlArray = orderedRuleRows.Select(r => Get1266RuleHtml(r)).ToArray();
                    error = "(" + string.Join("<span class=\"rule_seperator\">" + logic + "</span>", htmlArray) + ")";
				}

				return error;
			}
			else if (ruleType == Adm1266RuleUIType.ForTimer)
			{
				// Renders only the first child rule, followed by the timeout on a new line; First
				// requires at least one child.
				var subrule = Get1266RuleHtml(ruleRow.GetOrderedRuleRows().First());
				var timeout = ruleRow.TimeoutValue;
				return subrule + "<br/>&nbsp;&nbsp;FOR  " + timeout + " ms";
			}
			else if (ruleType == Adm1266RuleUIType.Rail)
			{
				// Shows the rail name compared with the status text from SfdStatuMaps.
				return GetDisplayTextHtml(ruleRow.RailName) + " == " + DesignerBase.SfdStatuMaps[(Adm1266SfdRuleStatus)ruleRow.SfdStatus];
			}
			else if (ruleType == Adm1266RuleUIType.Timer)
			{
				var timeout = ruleRow.TimeoutValue;
				// Produces text such as T1 > 50 ms.
				return GetDisplayTextHtml(ruleRow.PadUserName) + "  >  " + timeout + " ms";
			}
			else if (ruleType == Adm1266RuleUIType.Signal)
			{
				return GetDisplayTextHtml(ruleRow.RailName) + " == " + DesignerBase.OutputMaps[(Adm1266DigitalPadStatus)ruleRow.DigitalStatus];
			}
			else if (ruleType == Adm1266RuleUIType.GpioPdio)
			{
				return GetDisplayTextHtml(ruleRow.PadUserName) + " == " + DesignerBase.OutputMaps[(Adm1266DigitalPadStatus)ruleRow.DigitalStatus];
			}
			else if (ruleType == Adm1266RuleUIType.Var)
			{
				return GetDisplayTextHtml(ruleRow.PadUserName)
					+ " " + DesignerBase.VarRuleOperations[(Adm1266VarRuleOperation)(int)ruleRow.VarOperation]
					+ " " + ruleRow.VarOperand;
			}

			return string.Empty;
		}

		/// <summary>
		/// Encodes a name for HTML, or returns the red [ ] placeholder when the name is null or
		/// empty.
		/// </summary>
		private static string GetDisplayTextHtml(string name)
		{
			if (!string.IsNullOrEmpty(name))
			{
				return GetEncodedHtml(name);
			}

			return "<span class=\"error\">[ ]</span>";
		}

		/// <summary>
		/// &amp; is replaced first so the entities added by the later replacements are not escaped
		/// again; for example, a&lt;b becomes a&amp;lt;b. The text must not be null.
		/// </summary>
		private static string GetEncodedHtml(string text)
		{
			return text.Replace("&", "&amp;")
						.Replace("<", "&lt;")
						.Replace(">", "&gt;")
						.Replace("\"", "&quot;")
						.Replace("'", "&apos;");
		}

		/// <summary>
		/// Returns null when the project file does not exist. Otherwise the path is made absolute
		/// so GetDirectoryName has a folder even for relative paths; C:\p\Board.prj gives
		/// C:\p\Board followed by OutputFolderSuffix.
		/// </summary>
		private static string GetOutputDir()
		{
			var projectFile = ClassStatic.DbWrapper.DsPrj.Project.First().ProjectFile;
			if (!File.Exists(projectFile))
			{
				return null;
			}

			projectFile = Path.GetFullPath(projectFile);
			return Path.Combine(
				Path.GetDirectoryName(projectFile),
				Path.GetFileNameWithoutExtension(projectFile) + OutputFolderSuffix);
		}

		/// <summary>
		/// Keeps trying until the file is gone or the user declines to retry. A file that does not
		/// exist counts as success.
		/// </summary>
		private static bool DeleteFile(string path)
		{
			while (true)
			{
				try
				{
					if (File.Exists(path))
					{
						File.Delete(path);
					}

					return true;
				}
				catch (Exception e)
				{
					var result = AppMessage.Raise(AppMessageType.InstantRetryCancel, e.Message);
					if (result != AppMessageResult.Retry)
					{
						return false;
					}
				}
			}
		}
	}
}
