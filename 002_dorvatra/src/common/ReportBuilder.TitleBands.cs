/*
 * Builds the header bands for FastReport pages. Each band has a logo at the left and a centered
 * title across the full width. The first text column holds project lines, and when a test place is
 * given, further columns hold its details. The three band builders share the same layout
 * arithmetic and the GetText helper, reading project data from App.prj and label text from
 * App.Dict. GetBorder and SetDefaultPageMargin copy this builder's margin settings onto a page,
 * and GetBorder also adds a frame when PageCell is set.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using FastReport;
using dorvatra.models;

namespace dorvatra.common
{
	public partial class ReportBuilder
	{
		/// <summary>
		/// Builds the pile variant of the header. It has five rows 19 apart starting at top 30, so
		/// the band is 125 high. Test place data goes in the second column, and the first
		/// static-probing pile's type, section and sizes go in the third.
		/// </summary>
		private ReportTitleBand GetTitlePile(TestPlace tp,string nm, float width)
		{
			ReportTitleBand rtb = new ReportTitleBand();
			// default_width is the area kept at the left for the logo and also the left edge of
			// the first text column: 270 for widths of 782 or more, else 90.
			float default_width = 270.0f;
			if (width < 782.0f)
			{
				default_width = 90.0f;
			}
			// The remaining width is split into three equal columns starting at default_width,
			// row2 and row3. Example: width 1000 leaves 730, giving columns about 243.3 wide at
			// 270, 513.3 and 756.7; width 700 leaves 610, giving columns about 203.3 wide at 90,
			// 293.3 and 496.7.
			float row2 = (width - default_width) / 3.0f + default_width;
			float row3 = ((width - default_width) / 3.0f) * 2.0f + default_width;
			float textwidth = 0.0f;
			// Without a test place only the first column is filled, so its lines may span the
			// whole remaining width.
			if (tp != null)
			{
				textwidth = (width - default_width) / 3.0f;
			}
			else
			{
				textwidth = width - default_width;
			}

			rtb.CreateUniqueName();
			rtb.Height = 125.0F;
			rtb.Border.Lines = FastReport.BorderLines.Bottom;
			rtb.Border.BottomLine.Color = Color.Black;
			rtb.Border.BottomLine.Width = 2.0f;

			PictureObject nTitle2 = new PictureObject();
			nTitle2.CreateUniqueName();
			nTitle2.Image = logobmp;
			// The logo is drawn 50 high, with its width scaled to keep the bitmap's aspect ratio.
			nTitle2.Top = 30.0F;
			nTitle2.Left = 2.0F;
			nTitle2.Height = 50.0F;
			nTitle2.Width = (float)logobmp.Width / logobmp.Height * nTitle2.Height;
			// A logo wider than the left area minus 10 is narrowed to fit, and its height is
			// recomputed to keep the ratio. Example: a 400 by 100 bitmap first gets width 200;
			// with default_width 90 it becomes 80 wide and 20 high.
			if (nTitle2.Width > (default_width - 10.0F))
			{
				nTitle2.Width = default_width - 10.0F;
				nTitle2.Height = nTitle2.Width / logobmp.Width * logobmp.Height;
			}
			nTitle2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			rtb.AddChild(nTitle2);

			// The title takes the top 30 units across the full band width; every other line starts
			// at top 30 or below.
			TextObject nTitle = GetText(0.0f, 0.0f, nm, RepFonts[0], width, 30.0F);
			nTitle.HorzAlign = FastReport.HorzAlign.Center;
			rtb.AddChild(nTitle);
			rtb.AddChild(GetText(30.0F, default_width, App.Dict.GetValue("RH_PRJ", "") + " " + App.prj.nm, RepFonts[1], textwidth));
			rtb.AddChild(GetText(49.0F, default_width, App.Dict.GetValue("RH_CUST", ""), RepFonts[1], textwidth));
			rtb.AddChild(GetText(68.0F, default_width, App.Dict.GetValue("RH_PRJNUM", "") + " " + App.prj.ordernum, RepFonts[1], textwidth));
			rtb.AddChild(GetText(87.0F, default_width, App.Dict.GetValue("RH_DATE", "") + " " + DateTime.Now.ToString(), RepFonts[1], textwidth));

			if (tp != null)
			{
				// Reads only the first pile row for this test place under the static probing
				// method. The section and pile type queries below take that row's id; a test
				// place with no such row gets no pile lines.
				DBUtil.ResultData sinp = App.db.OpenSQLP("select id, length, width, height, link_section, link_piletype " +
													" from PILEINFO " +
													" where testplace = @p1 and link_method = @p2", new object[] { tp.id, (int)testplace_methods.meth_static_probbing }, false, true);

				// The test place number takes the first column's fifth row, under the date.
				rtb.AddChild(GetText(106.0F, default_width, App.Dict.GetValue("RH_TPNUM", "") + " " + tp.nm, RepFonts[1], textwidth));
				rtb.AddChild(GetText(30.0F, row2, App.Dict.GetValue("RH_TPREL", "") + " " + tp.z + " " + App.Dict.GetValue("UNT_M", ""), RepFonts[1], textwidth));
				rtb.AddChild(GetText(49.0F, row2, App.Dict.GetValue("RH_TPLAT", "") + " " + tp.latitude + " " + App.Dict.GetValue("UNT_GRAD", ""), RepFonts[1], textwidth));
				rtb.AddChild(GetText(68.0F, row2, App.Dict.GetValue("RH_TPLONG", "") + " " + tp.longitude + " " + App.Dict.GetValue("UNT_GRAD", ""), RepFonts[1], textwidth));
				rtb.AddChild(GetText(87.0F, row2, App.Dict.GetValue("RH_TPGW", "") + " " + App.prj.GetTestByTestplace(tp.id).GetGwLevel() + " " + App.Dict.GetValue("UNT_M", ""), RepFonts[1], textwidth));
				rtb.AddChild(GetText(106.0F, row2, App.Dict.GetValue("RH_TPDEPTH", "") + " " + tp.testdepth.ToString() + " " + App.Dict.GetValue("UNT_M", ""), RepFonts[1], textwidth));
				if (sinp.Data.Rows.Count > 0)
				{
					// Both lookups go back through pileinfo by the id in column 0 of the first
					// row, passed as a string. The mnemo each one returns is then used as a key to
					// App.Dict.GetValue.
					DBUtil.ResultData mst = App.db.OpenSQLP("select mnemo from sectiontype where id in(select link_section from pileinfo where id = @p1)",
															new object[] { sinp.Data.Rows[0].ItemArray[0].ToString() }, false, true);
					DBUtil.ResultData mpt = App.db.OpenSQLP("select mnemo from piletypes where id in(select link_piletype from pileinfo where id = @p1)",
															new object[] { sinp.Data.Rows[0].ItemArray[0].ToString() }, false, true);
					rtb.AddChild(GetText(30.0F, row3, App.Dict.GetValue("RH_PILETYPE", "") + " " + App.Dict.GetValue(mpt.Data.Rows[0].ItemArray[0].ToString(), ""), RepFonts[1], textwidth));
					rtb.AddChild(GetText(49.0F, row3, App.Dict.GetValue("RH_PILESECT", "") + " " + App.Dict.GetValue(mst.Data.Rows[0].ItemArray[0].ToString(), ""), RepFonts[1], textwidth));
					// ItemArray indexes follow the select column order: 1 is length, 2 is width, 3
					// is height. The unit suffix here is a literal string, not a dictionary value.
					rtb.AddChild(GetText(68.0F, row3, App.Dict.GetValue("RH_PILELENG", "") + " " + sinp.Data.Rows[0].ItemArray[1].ToString() + " м", RepFonts[1], textwidth));
					rtb.AddChild(GetText(87.0F, row3, App.Dict.GetValue("RH_PILEHEIG", "") + " " + sinp.Data.Rows[0].ItemArray[3].ToString() + " м", RepFonts[1], textwidth));
					rtb.AddChild(GetText(106.0F, row3, App.Dict.GetValue("RH_PILEWID", "") + " " + sinp.Data.Rows[0].ItemArray[2].ToString() + " м", RepFonts[1], textwidth));
				}
				// The standard line is added only when GetStandard returns a non-empty string for
				// the test place's equipment type.
				string stand = GetStandard(GetEquipTypeId(tp.id));
				if (stand != "")
				{
					rtb.AddChild(GetText(87.0F, row3, App.Dict.GetValue("RH_STANDARD", "") + " " + stand, RepFonts[1], textwidth));
				}
			}
			return rtb;
		}

		/// <summary>
		/// Builds the general header, four rows from top 30, so the band is 106 high. With a test
		/// place, the second column shows its number, coordinates and groundwater level. The third
		/// shows elevation, maxseisacc, depth and, when one is found, the standard. The column
		/// split is the same as in GetTitlePile.
		/// </summary>
		private ReportTitleBand GetTitle(TestPlace tp, string nm, float width)
		{
			ReportTitleBand rtb = new ReportTitleBand();
			float default_width = 270.0f;
			if (width < 782.0f)
			{
				default_width = 90.0f;
			}
			float row2 = (width - default_width) / 3.0f + default_width;
			float row3 = ((width - default_width) / 3.0f) * 2.0f + default_width;
			float textwidth = 0.0f;
			if (tp != null)
			{
				textwidth = (width - default_width) / 3.0f;
			}
			else
			{
				textwidth = width - default_width;
			}

			rtb.CreateUniqueName();
			rtb.Height = 106.0F;
			rtb.Border.Lines = FastReport.BorderLines.Bottom;
			rtb.Border.BottomLine.Color = Color.Black;
			rtb.Border.BottomLine.Width = 2.0f;

			PictureObject nTitle2 = new PictureObject();
			nTitle2.CreateUniqueName();
			nTitle2.Image = logobmp;
			nTitle2.Top = 30.0F;
			nTitle2.Left = 2.0F;
			nTitle2.Height = 50.0F;
			nTitle2.Width = (float)logobmp.Width / logobmp.Height * nTitle2.Height;
			if (nTitle2.Width > (default_width - 10.0F))
			{
				nTitle2.Width = default_width - 10.0F;
				nTitle2.Height = nTitle2.Width / logobmp.Width * logobmp.Height;
			}
			nTitle2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			rtb.AddChild(nTitle2);

			TextObject nTitle = GetText(0.0f, 0.0f, nm, RepFonts[0], width, 30.0F);
			nTitle.HorzAlign = FastReport.HorzAlign.Center;
			rtb.AddChild(nTitle);
			rtb.AddChild(GetText(30.0F, default_width, App.Dict.GetValue("RH_PRJ", "") + " " + App.prj.nm, RepFonts[1], textwidth));
			rtb.AddChild(GetText(49.0F, default_width, App.Dict.GetValue("RH_CUST", ""), RepFonts[1], textwidth));
			rtb.AddChild(GetText(68.0F, default_width, App.Dict.GetValue("RH_PRJNUM", "") + " " + App.prj.ordernum, RepFonts[1], textwidth));
			rtb.AddChild(GetText(87.0F, default_width, App.Dict.GetValue("RH_DATE", "") + " " + DateTime.Now.ToString(), RepFonts[1], textwidth));

			if (tp != null)
			{
				rtb.AddChild(GetText(30.0F, row2, App.Dict.GetValue("RH_TPNUM", "") + " " + tp.nm, RepFonts[1], textwidth));
				rtb.AddChild(GetText(49.0F, row2, App.Dict.GetValue("RH_TPLAT", "") + " " + tp.latitude + " " + App.Dict.GetValue("UNT_GRAD", ""), RepFonts[1], textwidth));
				rtb.AddChild(GetText(68.0F, row2, App.Dict.GetValue("RH_TPLONG", "") + " " + tp.longitude + " " + App.Dict.GetValue("UNT_GRAD", ""), RepFonts[1], textwidth));
				rtb.AddChild(GetText(87.0F, row2, App.Dict.GetValue("RH_TPGW", "") + " " + App.prj.GetTestByTestplace(tp.id).GetGwLevel() + " " + App.Dict.GetValue("UNT_M", ""), RepFonts[1], textwidth));
				rtb.AddChild(GetText(30.0F, row3, App.Dict.GetValue("RH_TPREL", "") + " " + tp.z + " " + App.Dict.GetValue("UNT_M", ""), RepFonts[1], textwidth));
				rtb.AddChild(GetText(49.0F, row3, App.Dict.GetValue("RH_TPMAG", "") + " " + tp.maxseisacc + " " + App.Dict.GetValue("UNT_MS2", ""), RepFonts[1], textwidth));
				rtb.AddChild(GetText(68.0F, row3, App.Dict.GetValue("RH_TPDEPTH", "") + " " + tp.testdepth.ToString() + " " + App.Dict.GetValue("UNT_M", ""), RepFonts[1], textwidth));
				string stand = GetStandard(GetEquipTypeId(tp.id));
				if (stand != "")
				{
					rtb.AddChild(GetText(87.0F, row3, App.Dict.GetValue("RH_STANDARD", "") + " " + stand, RepFonts[1], textwidth));
				}
			}
			return rtb;
		}

		/// <summary>
		/// Builds a two-column header: the left area is 270, or 240 below a width of 782, and the
		/// rest is split in halves. Example: width 700 leaves 460, so both text columns are 230
		/// wide and the test place column starts at 470. Width 1000 gives columns 365 wide at 270
		/// and 635.
		/// </summary>
		private ReportTitleBand GetStampTitle(TestPlace tp, string nm, float width)
		{
			ReportTitleBand rtb = new ReportTitleBand();
			float default_width = 270.0f;
			if (width < 782.0f)
			{
				default_width = 240.0f;
			}
			float row2 = (width - default_width) / 2.0f + default_width;
			float row3 = ((width - default_width) / 2.0f) * 2.0f + default_width;
			float textwidth = 0.0f;
			if (tp != null)
			{
				textwidth = (width - default_width) / 2.0f;
			}
			else
			{
				textwidth = width - default_width;
			}

			rtb.CreateUniqueName();
			rtb.Height = 106.0F;
			rtb.Border.Lines = FastReport.BorderLines.Bottom;
			rtb.Border.BottomLine.Color = Color.Black;
			rtb.Border.BottomLine.Width = 2.0f;

			PictureObject nTitle2 = new PictureObject();
			nTitle2.CreateUniqueName();
			nTitle2.Image = logobmp;
			nTitle2.Top = 30.0F;
			nTitle2.Left = 2.0F;
			nTitle2.Height = 50.0F;
			nTitle2.Width = (float)logobmp.Width / logobmp.Height * nTitle2.Height;
			if (nTitle2.Width > (default_width - 10.0F))
			{
				nTitle2.Width = default_width - 10.0F;
				nTitle2.Height = nTitle2.Width / logobmp.Width * logobmp.Height;
			}
			nTitle2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			rtb.AddChild(nTitle2);

			TextObject nTitle = GetText(0.0f, 0.0f, nm, RepFonts[0], width, 30.0F);
			nTitle.HorzAlign = FastReport.HorzAlign.Center;
			rtb.AddChild(nTitle);
			rtb.AddChild(GetText(30.0F, default_width, App.Dict.GetValue("RH_PRJ", "") + " " + App.prj.nm, RepFonts[1], textwidth));
			rtb.AddChild(GetText(49.0F, default_width, App.Dict.GetValue("RH_CUST", ""), RepFonts[1], textwidth));
			rtb.AddChild(GetText(68.0F, default_width, App.Dict.GetValue("RH_PRJNUM", "") + " " + App.prj.ordernum, RepFonts[1], textwidth));
			rtb.AddChild(GetText(87.0F, default_width, App.Dict.GetValue("RH_DATE", "") + " " + DateTime.Now.ToString(), RepFonts[1], textwidth));

			if (tp != null)
			{
				rtb.AddChild(GetText(30.0F, row2, App.Dict.GetValue("RH_TPNUM", "") + " " + tp.nm, RepFonts[1], textwidth));
				rtb.AddChild(GetText(49.0F, row2, App.Dict.GetValue("RH_TPLAT", "") + " " + tp.latitude + " " + App.Dict.GetValue("UNT_GRAD", ""), RepFonts[1], textwidth));
				rtb.AddChild(GetText(68.0F, row2, App.Dict.GetValue("RH_TPLONG", "") + " " + tp.longitude + " " + App.Dict.GetValue("UNT_GRAD", ""), RepFonts[1], textwidth));
				rtb.AddChild(GetText(87.0F, row2, App.Dict.GetValue("RH_TPREL", "") + " " + tp.z + " " + App.Dict.GetValue("UNT_M", ""), RepFonts[1], textwidth));
				string stand = GetStandard(GetEquipTypeId(tp.id));
				if (stand != "")
				{
					// Placed below the last text of the second column; the band grows by one row.
					rtb.Height = 125.0F;
					rtb.AddChild(GetText(106.0F, row2, App.Dict.GetValue("RH_STANDARD", "") + " " + stand, RepFonts[1], textwidth));
				}
			}
			return rtb;
		}

		/// <summary>
		/// Makes one text line at the given place, vertically centered in a box 250 by 19 unless
		/// sizes are passed. Top comes before Left, so callers pass the row's top first. A null
		/// Font leaves the TextObject's own font in place.
		/// </summary>
		private TextObject GetText(float Top, float Left, string Text, System.Drawing.Font Font = null, float Width = 250.0F, float Height = 19.0F)
		{
			TextObject text = new TextObject();
			text.CreateUniqueName();
			text.Width = Width;
			text.Height = Height;
			text.Top = Top;
			text.Left = Left;
			text.VertAlign = FastReport.VertAlign.Center;

			if (Font != null)
			{
				text.Font = Font;
			}

			text.Text = Text;
			return text;
		}

		/// <summary>
		/// Copies the margin settings onto the page multiplied by 10. When PageCell is set, it also
		/// frames the whole page with a 1-wide black line; otherwise the page border is left as it
		/// was.
		/// </summary>
		private void GetBorder(ReportPage rep)
		{
			rep.LeftMargin = LeftMargin * 10.0F;
			rep.RightMargin = RightMargin * 10.0F;
			rep.TopMargin = TopMargin * 10.0F;
			rep.BottomMargin = BottomMargin * 10.0F;

			if (PageCell)
			{
				rep.Border.Lines = FastReport.BorderLines.All;
				rep.Border.Color = Color.Black;
				rep.Border.Width = 1.0f;
			}
		}

		/// <summary>
		/// Applies the same tenfold margins as GetBorder but does not touch the page border.
		/// </summary>
		private void SetDefaultPageMargin(ReportPage rep)
		{
			rep.LeftMargin = this.LeftMargin * 10.0F;
			rep.RightMargin = this.RightMargin * 10.0F;
			rep.TopMargin = this.TopMargin * 10.0F;
			rep.BottomMargin = this.BottomMargin * 10.0F;
		}
	}
}
