/*
 * Draws a chip package as a WPF canvas. The package image sits in the middle, a label for each
 * configured pad is placed on one of the four sides, and an optional status indicator sits beside
 * each label. The constructor subscribes to device-row changes, builds the image and model label,
 * and adds the pad controls. Layout then runs twice: a measuring pass sizes the label band on each
 * side, and a positioning pass places every element and records each pad's hit rectangle. HitTest
 * and the selection methods work from those rectangles, and selections are kept as tagged
 * Rectangle children.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using System.Windows.Shapes;
using System.Windows.Input;
using System.Collections.Generic;
using System.Data;
using System.Windows.Interop;
using System.IO;

namespace Super_Sequencer_Designer
{
	public class RaldarenPadSettingGraphicControl : Canvas, IDisposable, INotifyPropertyChanged
	{
		private bool m_disposed;
		/// <summary>
		/// Hit area of each pad in canvas coordinates. Only the positioning pass of Layout fills
		/// it, and HitTest and AddSelection read from it.
		/// </summary>
		private Dictionary<DataSetPrj.PadRow, Rect> m_padRowRects = new Dictionary<DataSetPrj.PadRow, Rect>();
		private Image m_imgChip = new Image();
		private Label m_lbModel = new Label();
		private DataSetPrj.DeviceRow m_prjDeviceRow;
		/// <summary>
		/// Pad geometry in image pixels, set per package by the DeviceImage getter. These fields
		/// stay zero until that getter first runs.
		/// </summary>
		private double m_chipPadHeight;
		private double m_chipPadLength;
		private double m_padSpace;
		private double m_cornerPadMargin;
		private BitmapImage m_deviceImage;
		private string m_displayName;
		/// <summary>
		/// Width of the label band on each side, with one status offset included. The measuring
		/// pass computes these and the positioning pass reads them.
		/// </summary>
		private double m_rectLeftWidth;
		private double m_rectBottomWidth;
		private double m_rectRightWidth;
		private double m_rectTopWidth;

		public event PropertyChangedEventHandler PropertyChanged;

		public RaldarenPadSettingGraphicControl(DataSetPrj.DeviceRow prjDevRow)
		{
			m_prjDeviceRow = prjDevRow;
			// This handler is removed only in Dispose(true). The finalizer path leaves it
			// attached.
			PrjDeviceRow.DeviceTable.DeviceRowChanged += DeviceTable_DeviceRowChanged;
			InitUi();
			Layout();
		}

		/// <summary>
		/// Passes false, so finalization only sets the disposed flag and touches neither the event
		/// nor the children.
		/// </summary>
		~RaldarenPadSettingGraphicControl()
		{
			this.Dispose(false);
		}

		#region IDisposable
		public void Dispose()
		{
			this.Dispose(true);
		}

		private void Dispose(bool disposing)
		{
			// The flag makes every call after the first a no-op.
			if (!m_disposed)
			{
				if (disposing)
				{
					PrjDeviceRow.DeviceTable.DeviceRowChanged -= DeviceTable_DeviceRowChanged;
					// Only status indicator children are disposed; labels, the image and highlight
					// rectangles are left as they are.
					for (int i = 0; i < Children.Count; i++)
					{
						RaldarenPadStatusIndicatorControl ctrl = Children[i] as RaldarenPadStatusIndicatorControl;
						if (ctrl != null)
							ctrl.Dispose();
					}
				}

				m_disposed = true;
			}
		}

		#endregion

		/// <summary>
		/// Converts the screen point into canvas coordinates and returns the first stored pad
		/// rectangle that contains it, in dictionary enumeration order. On a miss it returns false
		/// with a null row and an empty Rect.
		/// </summary>
		public bool HitTest(Point screenPoint, out DataSetPrj.PadRow prjPadRow, out Rect bound)
		{
			prjPadRow = null;
			bound = new Rect();

			var pt = PointFromScreen(screenPoint);
			foreach (var pair in m_padRowRects)
			{
				if (pair.Value.Contains(pt))
				{
					prjPadRow = pair.Key;
					bound = pair.Value;
					return true;
				}
			}

			return false;
		}

		private void AddPads()
		{
			var dsPkg = GetPackage();
			foreach (DataSetPrj.PadRow prjPadRow in m_prjDeviceRow.GetPadsThatHaveProperties())
			{
				Label lbPad = new Label();
				// Layout finds this label again by comparing the Tag to the project pad row.
				lbPad.Tag = prjPadRow;
				lbPad.VerticalContentAlignment = VerticalAlignment.Center;
				lbPad.Height = m_chipPadHeight;
				lbPad.Content = prjPadRow.SWName;

				// A device pad with the same HWNAME must exist, because the next line dereferences
				// the result.
				var dsPadRow = PrjDeviceRow.GetPadRows().FirstOrDefault(r => r.HWNAME == prjPadRow.HWNAME);
				bool isStatusIndicatorNeeded = dsPadRow.IsDeviceAdcInputPad || dsPadRow.IsDeviceSupplyPad;
				bool isDigitalStatus = dsPadRow.HaveDigitalStatus;
				// ADC-input and supply pads get the full set of analog indicators, and pads with
				// digital status get the digital one. Pads with neither get only a label.
				if (isStatusIndicatorNeeded || isDigitalStatus)
				{
					RaldarenPadStatusIndicatorControl ctrl = new RaldarenPadStatusIndicatorControl(
						isPlus: isStatusIndicatorNeeded,
						isMinus: isStatusIndicatorNeeded,
						isVbias: isStatusIndicatorNeeded,
						isLimit: isStatusIndicatorNeeded,
						isPsrr: isStatusIndicatorNeeded,
						isVmax: isStatusIndicatorNeeded,
						isDigital: isDigitalStatus,
						isFault: false,
						tag: null,
						isFromPadSettingUI: true
					);
					ctrl.PadRow = dsPadRow;
					ctrl.Width = m_chipPadHeight;
					ctrl.Height = m_chipPadHeight;
					Children.Add(ctrl);
				}

				Children.Add(lbPad);
			}
		}

		/// <summary>
		/// The pad must already have been laid out, or the dictionary lookup throws
		/// KeyNotFoundException. Calling this twice for one pad stacks two rectangles.
		/// </summary>
		public void AddSelection(DataSetPrj.PadRow padRow)
		{
			Rect bounds = m_padRowRects[padRow];
			Rectangle rc = new Rectangle();
			rc.Tag = padRow;
			rc.Width = bounds.Width;
			rc.Height = bounds.Height;
			// The canvas children here are placed through Margin and not Canvas.Left/Top, so the
			// rectangle's margin carries the stored origin.
			rc.Margin = new Thickness(bounds.X, bounds.Y, 0, 0);
			rc.Stroke = Brushes.Green;
			rc.Fill = Brushes.YellowGreen;
			rc.Opacity = 0.5;
			rc.StrokeDashArray = new DoubleCollection { 6 };
			Children.Add(rc);
		}

		/// <summary>
		/// Removes only the first highlighter tagged with this row. First throws
		/// InvalidOperationException when the pad is not selected.
		/// </summary>
		public void RemoveSelection(DataSetPrj.PadRow padRow)
		{
			Rectangle rc = GetHighlighters(padRow).First();
			Children.Remove(rc);
		}

		/// <summary>
		/// Yields one row per highlight rectangle, so a pad selected twice appears twice.
		/// </summary>
		public IEnumerable<DataSetPrj.PadRow> GetSelections()
		{
			foreach (Rectangle rc in GetHighlighters())
			{
				var padRow = rc.Tag as DataSetPrj.PadRow;
				if (padRow != null)
					yield return padRow;
			}

			yield break;
		}

		private void DeviceTable_DeviceRowChanged(object sender, DataSetPrj.DeviceRowChangeEvent e)
		{
			// Reacts only to edits of this control's own device row; adds and deletes are ignored.
			if (e.Row == m_prjDeviceRow && e.Action == DataRowAction.Change)
			{
				UpdateDeviceInfo();
			}
		}

		/// <summary>
		/// Clearing the caches and then raising PropertyChanged makes the bindings call the getters
		/// again, which rebuild the name and the image and reset the pad geometry. Layout then
		/// recomputes every band and position.
		/// </summary>
		private void UpdateDeviceInfo()
		{
			m_displayName = null;
			RaisePropertyChanged(() => DisplayName);

			m_deviceImage = null;
			RaisePropertyChanged(() => DeviceImage);

			Layout();
		}

		/// <summary>
		/// With a null argument, yields every rectangle tagged with a pad row. Otherwise yields
		/// only rectangles tagged with that exact row reference.
		/// </summary>
		private IEnumerable<Rectangle> GetHighlighters(DataSetPrj.PadRow padRow = null)
		{
			foreach (UIElement ui in Children)
			{
				var rc = ui as Rectangle;
				if (rc == null)
					continue;

				if (rc.Tag == null)
					continue;

				var row = rc.Tag as DataSetPrj.PadRow;
				if (row == null)
					continue;

				if (padRow != null)
				{
					if (padRow != row)
						continue;
					
					yield return rc;
				}
				else
				{
					yield return rc;
				}
			}

			yield break;
		}

		private DataSetDev.PackageRow GetPackage()
		{
			var pkgName = m_prjDeviceRow.PACKAGE;
			// First throws when no package row has the device's package name.
			return m_prjDeviceRow.DataSetDevice.Package.First(p => p.Name == pkgName);
		}

		private int GetPinCount()
		{
			return int.Parse(GetPackage().PinCount);
		}

		private int GetPinNumber(DataSetDev.PadRow padRow)
		{
			// PkgNumber chooses which pin column of the device pad to read. Only the values 1 and
			// 2 are accepted.
			int pkgNumber = int.Parse(GetPackage().PkgNumber);
			switch (pkgNumber)
			{
				case 1:
					return int.Parse(padRow.Pkg1Pins);
				case 2:
					return int.Parse(padRow.Pkg2Pins);
				default:
					throw new Exception("Invalid package!");
			}
		}

		private void InitUi()
		{
			Binding bind;

			// One-way bindings to this control's own properties. Updates reach the UI only through
			// RaisePropertyChanged.
			bind = new Binding
			{
				Source = this,
				Mode = BindingMode.OneWay,
				Path = ClassStatic.CreatePropertyPath(() => DeviceImage),
			};
			m_imgChip.SetBinding(Image.SourceProperty, bind);
			this.Children.Add(m_imgChip);

			m_lbModel.HorizontalContentAlignment = HorizontalAlignment.Center;
			m_lbModel.VerticalContentAlignment = VerticalAlignment.Center;
			m_lbModel.FontSize = 12;
			m_lbModel.FontWeight = FontWeights.Black;

			bind = new Binding
			{
				Source = this,
				Mode = BindingMode.OneWay,
				Path = ClassStatic.CreatePropertyPath(() => DisplayName),
			};
			m_lbModel.SetBinding(Label.ContentProperty, bind);

			bind = new Binding
			{
				Source = this,
				Mode = BindingMode.OneWay,
				Path = ClassStatic.CreatePropertyPath(() => DisplayNameColor),
			};
			m_lbModel.SetBinding(Label.ForegroundProperty, bind);

			this.Children.Add(m_lbModel);

			AddPads();
		}

		/// <summary>
		/// The call with true resets the bands and widens each one to fit its widest label, then
		/// calls itself with false to place everything using those bands. Pins are split into
		/// quarters by integer division. For 64 pins that gives left 1–16, bottom 17–32, right
		/// 33–48 and top 49–64.
		/// </summary>
		private void Layout(bool calcMargin = true)
		{
			if (calcMargin)
			{
				// Bands are reset here so they only grow to fit the current labels.
				m_rectLeftWidth = 0;
				m_rectBottomWidth = 0;
				m_rectRightWidth = 0;
				m_rectTopWidth = 0;
			}
			else
			{
				// The image is inset on each side by that side's band plus one pad height.
				m_imgChip.Margin = new Thickness(
					m_chipPadHeight + m_rectLeftWidth,
					m_rectTopWidth + m_chipPadHeight,
					m_rectRightWidth + m_chipPadHeight, 
					m_rectBottomWidth + m_chipPadHeight);

				m_lbModel.Width = ChipOutLineSize;
				m_lbModel.Height = ChipOutLineSize;
				m_lbModel.Margin = m_imgChip.Margin;

				// Total size is the chip plus both bands plus one pad height on each side,
				// horizontally and vertically.
				this.Width = m_rectLeftWidth + ChipOutLineSize + m_rectRightWidth + m_chipPadHeight * 2;
				this.Height = m_rectTopWidth + ChipOutLineSize + m_rectBottomWidth + m_chipPadHeight * 2;
			}

			int pinCount = GetPinCount();
			foreach (DataSetPrj.PadRow prjPadRow in m_prjDeviceRow.GetPadsThatHaveProperties())
			{
				int pinNumber = GetPinNumber(prjPadRow.DevicePadRow);

				Label lbPad = null;
				foreach (UIElement ui in Children)
				{
					lbPad = ui as Label;
					if (lbPad != null && lbPad.Tag == prjPadRow)
						break;
				}

				RaldarenPadStatusIndicatorControl ctrlStatus = null;
				// Resets to null on each non-matching child, so a pad without an indicator ends up
				// with null.
				foreach (UIElement ui in Children)
				{
					ctrlStatus = ui as RaldarenPadStatusIndicatorControl;
					if (ctrlStatus != null && ctrlStatus.PadRow == prjPadRow)
						break;
					else
					{
						ctrlStatus = null;
					}
				}

				Rect padRowRect = new Rect();
				// Labels that already have a width, for example from an earlier positioning pass,
				// keep that width and are not measured again.
				if (calcMargin && double.IsNaN(lbPad.Width))
				{
					lbPad.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
					lbPad.Width = lbPad.DesiredSize.Width;
				}
				double statusOffset = m_chipPadHeight;

				if ((pinNumber) >= 1 && (pinNumber) <= (pinCount / 4))
				{
					if (calcMargin)
					{
						// The band keeps one status offset for the indicator, so it grows to the
						// label width plus that offset.
						double after = m_rectLeftWidth - statusOffset;
						if (after < lbPad.Width)
						{
							m_rectLeftWidth = lbPad.Width + statusOffset;
						}
					}
					else
					{
						lbPad.Padding = new Thickness(0, 0, 5, 0);
						lbPad.HorizontalContentAlignment = HorizontalAlignment.Right;
						lbPad.Width = m_rectLeftWidth - statusOffset;

						double left = m_imgChip.Margin.Left;
						// Centres the pad along the left edge. With TQFP values, pin 3 gives top =
						// margin top + 69 + 23·2 + 7.5 = margin top + 122.5.
						double top = m_imgChip.Margin.Top + m_cornerPadMargin + m_padSpace * (pinNumber - 1) + m_chipPadHeight / 2;

						lbPad.Margin = new Thickness(left - lbPad.Width, top - lbPad.Height/2, 0, 0);

						if (ctrlStatus != null)
						{
							ctrlStatus.Margin = new Thickness(lbPad.Margin.Left - statusOffset, top - statusOffset/2, 0, 0);
						}

						// Spans from the band's outer edge, at left minus band width, to
						// m_chipPadLength inside the chip, with a height of one pad spacing.
						padRowRect = new Rect(
							lbPad.Margin.Left - statusOffset,
							top - m_padSpace/2,
							m_rectLeftWidth + m_chipPadLength,
							m_padSpace
						);
					}
				}
				else if ((pinNumber) >= (pinCount / 4 + 1) && (pinNumber) <= (pinCount / 2))
				{
					if (calcMargin)
					{
						double after = m_rectBottomWidth - statusOffset;
						if (after < lbPad.Width)
						{
							m_rectBottomWidth = lbPad.Width + statusOffset;
						}
					}
					else
					{
						lbPad.Padding = new Thickness(0, 0, 5, 0);
						lbPad.HorizontalContentAlignment = HorizontalAlignment.Right;
						lbPad.Width = m_rectBottomWidth - statusOffset;

						// Bottom pins run left to right. For 64-pin TQFP, pin 20 has index 3, so
						// left = margin left + 69 + 69 + 7.5.
						double left = m_imgChip.Margin.Left + m_cornerPadMargin + m_padSpace * (pinNumber - ((pinCount / 4) + 1)) + m_chipPadHeight / 2;
						double top = m_imgChip.Margin.Top + ChipOutLineSize;

						// The -90° rotation turns about the label's top-left corner, so the text
						// extends upward from its margin point. Adding lbPad.Width to top
						// therefore makes the label fill the band just below the chip edge.
						lbPad.RenderTransform = new RotateTransform(-90);
						lbPad.Margin = new Thickness(left - lbPad.Height/2, top + lbPad.Width, 0, 0);

						if (ctrlStatus != null)
						{
							// The indicator goes under the rotated label, at the outer end of the
							// bottom band.
							ctrlStatus.Margin = new Thickness(left - statusOffset/2, lbPad.Margin.Top, 0, 0);
						}

						padRowRect = new Rect(
							left - m_padSpace/2,
							lbPad.Margin.Top - lbPad.Width - m_chipPadLength,
							m_padSpace,
							m_chipPadLength + m_rectBottomWidth
						);
					}
				}
				else if ((pinNumber) >= (pinCount / 2 + 1) && (pinNumber) <= (pinCount * 3 / 4))
				{
					if (calcMargin)
					{
						double after = m_rectRightWidth - statusOffset;
						if (after < lbPad.Width)
						{
							m_rectRightWidth = lbPad.Width + statusOffset;
						}
					}
					else
					{
						lbPad.Padding = new Thickness(5, 0, 0, 0);
						lbPad.HorizontalContentAlignment = HorizontalAlignment.Left;
						lbPad.Width = m_rectRightWidth - statusOffset;

						double left = m_imgChip.Margin.Left + ChipOutLineSize;
						// Right-side pins are counted upward from the bottom corner.
						double top = m_imgChip.Margin.Top + ChipOutLineSize - m_cornerPadMargin - m_padSpace * (pinNumber - ((pinCount / 2) + 1)) - m_chipPadHeight / 2;

						lbPad.Margin = new Thickness(left, top - lbPad.Height/2, 0, 0);
						if (ctrlStatus != null)
						{
							ctrlStatus.Margin = new Thickness(lbPad.Margin.Left + lbPad.Width, top - statusOffset/2, 0, 0);
						}

						padRowRect = new Rect(
							left - m_chipPadLength,
							top - m_padSpace/2,
							m_chipPadLength + m_rectRightWidth,
							m_padSpace
						);
					}
				}
				else if ((pinNumber) >= (pinCount * 3 / 4 + 1) && (pinNumber) <= (pinCount))
				{
					if (calcMargin)
					{
						double after = m_rectTopWidth - statusOffset;
						if (after < lbPad.Width)
						{
							m_rectTopWidth = lbPad.Width + statusOffset;
						}
					}
					else
					{
						lbPad.Padding = new Thickness(5, 0, 0, 0);
						lbPad.HorizontalContentAlignment = HorizontalAlignment.Left;
						lbPad.Width = m_rectTopWidth - statusOffset;

						// Top-side pins are counted from right to left. The rotated label extends
						// upward from the chip's top edge.
						double left = m_imgChip.Margin.Left + ChipOutLineSize - m_cornerPadMargin - m_padSpace * (pinNumber - ((pinCount * 3 / 4) + 1)) - m_chipPadHeight / 2;
						double top = m_imgChip.Margin.Top;

						lbPad.RenderTransform = new RotateTransform(-90);
						lbPad.Margin = new Thickness(left - lbPad.Height/2, top, 0, 0);
						if (ctrlStatus != null)
						{
							ctrlStatus.Margin = new Thickness(left - statusOffset/2, lbPad.Margin.Top - lbPad.Width - statusOffset, 0, 0);
						}

						padRowRect = new Rect(
							left - m_padSpace/2,
							lbPad.Margin.Top - lbPad.Width - statusOffset,
							m_padSpace,
							m_chipPadLength + m_rectTopWidth
						);
					}
				}

				if (!calcMargin)
				{
					// Inserts or replaces the entry, so repeated layouts after device changes do
					// not throw on duplicate keys.
					if (m_padRowRects.ContainsKey(prjPadRow))
						m_padRowRects[prjPadRow] = padRowRect;
					else
						m_padRowRects.Add(prjPadRow, padRowRect);
				}
			}

			if (calcMargin)
				Layout(false);
		}

		private void RaisePropertyChanged<T>(Expression<Func<T>> selectorExpression)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, ClassStatic.CreatePropertyChangedEventArgs(selectorExpression, true));
		}

		#region Bind Properties

		public DataSetPrj.DeviceRow PrjDeviceRow
		{
			get 
			{
				return this.m_prjDeviceRow;
			}
		}

		public string DisplayName
		{
			get
			{
				if (m_displayName == null)
				{
					// Formats the I2C address as two uppercase hex digits; for example, address
					// 0x4A gives "<model> @ 4A". The result is cached until UpdateDeviceInfo
					// clears it.
					m_displayName = string.Format("{0} @ {1}", m_prjDeviceRow.MODEL, m_prjDeviceRow.I2C_ADDRESS.ToString("X2"));
				}
				return m_displayName;
			}
		}

		public Brush DisplayNameColor
		{
			get
			{
				// Black text for LFCSP packages and white for every other package.
				if (GetPackage().Name == "LFCSP")
					return Brushes.Black;
				else
					return Brushes.White;
			}
		}

		public BitmapImage DeviceImage
		{
			get
			{
				if (m_deviceImage == null)
				{
					// The name colour depends on the package, so it is announced whenever the
					// image is rebuilt.
					RaisePropertyChanged(() => DisplayNameColor);
					System.Drawing.Bitmap image = null;

					var pkg = GetPackage();
					int pinCount = GetPinCount();
					// Only LFCSP-40 and TQFP-64 are supported. Any other package throws
					// NotSupportedException before the geometry fields change.
					if (pkg.Name == "LFCSP" && pinCount == 40)
					{
						image = Super_Sequencer_Designer.Properties.Resources.LFCSP_40;
						m_chipPadHeight = 21;
						m_chipPadLength = 35;
						m_padSpace = 26;
						m_cornerPadMargin = 52;
					}
					else if (pkg.Name == "TQFP" && pinCount == 64)
					{
						image = Super_Sequencer_Designer.Properties.Resources.TQFP_64;
						m_chipPadHeight = 15;
						m_chipPadLength = 40;
						m_padSpace = 23;
						m_cornerPadMargin = 69;
					}
					else
					{
						throw new System.NotSupportedException();
					}

					// The bitmap is saved in its own format into a memory stream, which is rewound
					// before decoding. Without the seek, the decoder would start reading at the
					// end of the stream.
					m_deviceImage = new BitmapImage();
					m_deviceImage.BeginInit();
					MemoryStream memStream = new MemoryStream();
					image.Save(memStream, image.RawFormat);
					memStream.Seek(0, SeekOrigin.Begin);
					m_deviceImage.StreamSource = memStream;
					m_deviceImage.EndInit();
					image.Dispose();
				}

				return m_deviceImage;
			}
		}

		private double ChipOutLineSize
		{
			// Used as both the width and the height of the chip outline, so the package drawing is
			// treated as square.
			get { return this.DeviceImage.PixelWidth; }
		}
		#endregion
	}
}
