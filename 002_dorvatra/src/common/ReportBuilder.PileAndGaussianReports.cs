using System;
using System.Data;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DBUtil;
using FastReport;
using FastReport.Table;
using dorvatra.common;
using dorvatra.models;
using System.Windows.Forms;
using ZedGraph;
using dorvatra.forms;

namespace dorvatra.common
{
	public partial class ReportBuilder
	{
        /// <summary>
        /// Counts only '\n' characters, so a text with no trailing newline counts one line fewer
        /// than it shows.
        /// </summary>
        private static int LinesCount(string source)
        {
            return source.Count(x => x == '\n');
        }

        /// <summary>
        /// Height is the newline count times the font's line height. For example, 3 newlines at a
        /// font height of 16 gives 48.
        /// </summary>
        private static float TextHeight(string text, Font font)
        {
            return LinesCount(text) * font.Height;
        }

        /// <summary>
        /// Draws a header line, then a two-column table of the text's pairs, and advances top past
        /// both plus pileTextMarginVertical so the next block starts below.
        /// </summary>
        private void PrintSinglePileText(DataBand container, float width, PileReportData.StructuredText text, ref float top)
        {
            var t = new TextObject();
            t.Top = top;
            t.Left = 10 + 60f;
            t.AutoWidth = true;
            t.Font = RepFonts[0];
            t.Text = text.Header;
            // The header height is the font height plus 16 of spacing, and top moves down by that
            // amount.
            top += (t.Height = t.Font.Height + 16);
            container.AddChild(t);

            var lines = text.Lines.Select(x => new object[] { x.Item1, x.Item2 }).ToList();

            // The table starts at the same left as the header, 70, and is 140 narrower than width,
            // since 10 + 130 is taken off.
            var tbl1 = AddTableEx(container, 2, lines, 10 + 60f, top, width - 10 - 130F);
            top += tbl1.Height;

            top += pileTextMarginVertical;
        }


        // П4
        private void PrintPileText(DataBand container, float width)
        {
            // The first block starts at 70 from the band top. The three blocks then stack in call
            // order.
            float top = 10+ 60f;

            PrintSinglePileText(container, width, App.PileReportData.PileParametersText, ref top);
            PrintSinglePileText(container, width, App.PileReportData.MethodText, ref top);
            PrintSinglePileText(container, width, App.PileReportData.OutputText, ref top);
        }

        /// <summary>
        /// Writes to rows starting at 1, leaving row 0 for a header. The table must already have
        /// src.Count + 1 rows and the column col.
        /// </summary>
        private static void FillTable(FastReport.Table.TableObject tbl, int col, IReadOnlyList<double> src)
        {
            for (int i = 0; i < src.Count; i++)
            {
                tbl[col, i + 1].Text = src[i].ToString();
            }
        }

        /// <summary>
        /// Each line must hold at least four tab-separated fields, otherwise indexing splitted
        /// throws. Fields past the fourth are ignored. Stops at maxCount rows or at the end of
        /// source, whichever comes first.
        /// </summary>
        private static IEnumerable<object[]> YieldGaussianTuples(string[] source, int maxCount, int from)
        {
            var i = 0;
            while (i < maxCount && from + i < source.Length)
            {
                var splitted = source[from + i].Split('\t');
                yield return new object[] { splitted[0], splitted[1], splitted[2], splitted[3] };
                i++;
            }
        }

        /// <summary>
        /// Reads the same index j from all four pile lists, so SideResistances, BaseResistances and
        /// BearingCapacities must be at least as long as Depths.
        /// </summary>
        private static IEnumerable<object[]> YieldPileTableTuples(int maxCount, int from)
        {
            var i = 0;
            while (i < maxCount && from + i < App.PileReportData.Depths.Count)
            {
                var j = from + i;
                yield return
                    new object[]
                {
                        App.PileReportData.Depths[j],
                        App.PileReportData.SideResistances[j],
                        App.PileReportData.BaseResistances[j],
                        App.PileReportData.BearingCapacities[j]
                };

                ++i;
            }
        }

        /// <summary>
        /// Builds one portrait page with the description and statistics, then one borderless page
        /// per image, then value tables at 47 rows per page.
        /// </summary>
        private void PrintGaussianFieldReport(float height, float widthNarrow, float widthWide)
        {
            var top = 40f;
           
            var g_description_page = new ReportPage();
            rpt.Pages.Add(g_description_page);
            g_description_page.CreateUniqueName();
            g_description_page.Landscape = false;
            GetBorder(g_description_page);


            var container = new DataBand();
            g_description_page.Bands.Add(container);
            container.CreateUniqueName();
            container.Width = widthNarrow;


            var g_hdr = GetText(10 + 10, 0, "Генерация гауссового поля", null, 250, 19);
            container.AddChild(g_hdr);
            g_hdr.Width = widthNarrow;
            g_hdr.Height *= 2;
            g_hdr.HorzAlign = HorzAlign.Center;
            g_hdr.Font = new Font(g_hdr.Font.FontFamily, g_hdr.Font.Size + 8, FontStyle.Bold);

            top += g_hdr.Height;

            var g_desc = "Исследуемые выработки:" +
                       "\n" + App.GaussianFieldReportData.CptNamesText +
                       "\n\nИсследуемая глубина: от " + App.GaussianFieldReportData.MinZ.ToString("0.####") + " м. до " + App.GaussianFieldReportData.MaxZ.ToString("0.####") + " м." +
                       "\nИсследуемое свойство грунта: " + App.GaussianFieldReportData.SoilPropertyName;

            // Allows 16 per line: one line per newline in the names list, plus 8 for the fixed
            // lines around it.
            var g_desc_text = GetText(top, 10 + 10, g_desc, null, widthNarrow, 16 * (App.GaussianFieldReportData.CptNamesText.Count(x => x == '\n') + 8));
            container.AddChild(g_desc_text);

            top += g_desc_text.Height + 32;

            var g_stats = "Статистики:\n" + new string('_', 62) + "\n" + App.GaussianFieldReportData.StatsText;
            // The stats block also allows 16 per line: the stats newlines plus 3 for the title and
            // the rule line.
            var g_stats_text = GetText(top, 10 + 10, g_stats, new Font("Consolas", 10F), widthNarrow, 16 * (App.GaussianFieldReportData.StatsText.Count(x => x == '\n') + 3));
            container.AddChild(g_stats_text);

            top += g_stats_text.Height + 16;

            foreach (var image in App.GaussianFieldReportData.Images)
            {
                var imagePage = new ReportPage();
                GetBorder(imagePage);
                // GetBorder is applied first for its other page settings, then the frame lines are
                // removed so the image page has no border.
                imagePage.Border.Lines = BorderLines.None;
                imagePage.CreateUniqueName();
                imagePage.Landscape = false;
                rpt.Pages.Add(imagePage);

                var imagePageBand = new DataBand();
                imagePageBand.CreateUniqueName();
                imagePageBand.Height = height;

                var imagePagePicture = new PictureObject();
                imagePagePicture.CreateUniqueName();
                imagePagePicture.Image = image;
                imagePagePicture.Top = 20;
                imagePagePicture.Left = 2;
                imagePagePicture.SizeMode = PictureBoxSizeMode.AutoSize;
                imagePageBand.AddChild(imagePagePicture);

                imagePage.Bands.Add(imagePageBand);
            }

            var gaussianValuesTextLines = GaussianValuesTextLines();
            // Splits the values into pages of 47 rows. With 100 lines, pages start at 0, 47 and
            // 94, and the last page holds 6 rows.
            for (int i = 0; i < gaussianValuesTextLines.Length; i += 47)
            {
                var tuples = YieldGaussianTuples(gaussianValuesTextLines, 47, i);

                var page = new ReportPage();
                page.CreateUniqueName();
                SetDefaultPageMargin(page);
                rpt.Pages.Add(page);

                var band = new DataBand();
                band.CreateUniqueName();
                band.Height = height;
                page.Bands.Add(band);

                AddTableEx(band, 4, tuples, 0, 0, widthNarrow + 1);
            }
        }

        private static string[] GaussianValuesTextLines()
        {
            // The first line of ValuesText is dropped, so only the lines after it become table
            // rows.
            return App.GaussianFieldReportData.ValuesText.Split('\n').Skip(1).ToArray();
        }

        private void PrintPileReport(float height, float widthNarrow, float widthWide)
        {
            // Without computed data, only a message is shown and no pile pages are added to the
            // report.
            if (!App.PileReportData.Initialized)
            {
                System.Windows.MessageBox.Show(
                    "Отчет по расчету свай не был сформирован!" +
                    "\n\nПричина: расчеты не были произведены." +
                    "\n\nЧтобы это сообщение не появлялось, произведите одно из предложенных действий:" +
                    "\nа) Произведите расчет свай."+
                    "\nб) Отключите построение отчета по расчету свай.",
                    "Информация",
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Asterisk);

                return;
            }

            var tp = App.prj.GetTestPlace(App.PileReportData.TestPlaceId);

            // П1 - титульная страница
            var page = new ReportPage();
            GetBorder(page);
            page.CreateUniqueName();
            page.Landscape = false;
            rpt.Pages.Add(page);

            // The title band is built from the test place found by TestPlaceId.
            page.ReportTitle = GetTitle(tp, App.Dict.GetValue("RPF_PILECAPACITY").ToString(), widthNarrow);
        

            var container = new DataBand();
            PrintPileText(container, widthNarrow);

            // Подпись производителя работ, адрес и печать
            var t_foreman = GetText(
                390,
                10 + 60f,
                "_______________  /  " + App.prj.foremanname,
                RepFonts[3],
                widthNarrow * 0.5f,
                25);
            container.AddChild(t_foreman);

            var t_address = GetText(
                420,
                10 + 60f,
                App.prj.adress ?? "",
                RepFonts[3],
                widthNarrow * 0.5f,
                25);
            container.AddChild(t_address);

            var t_stamp = GetText(
                405,
                10 + 410f,
                "М.П.",
                RepFonts[3],
                widthNarrow * 0.5f,
                25);
            container.AddChild(t_stamp);

            page.Bands.Add(container);



            // П2 - графика
            var g_page = new ReportPage();
            GetBorder(g_page);
            g_page.CreateUniqueName();
            g_page.Landscape = true;
            rpt.Pages.Add(g_page);

            // The chart image below is taken only after RenderCharts has run with this test
            // place's data.
            Pile_Form.RenderCharts(
                App.PileReportData.TestPlaceId, 
                chartArea, 
                App.PileReportData.Length, 
                App.PileReportData.Width, 
                App.PileReportData.BearingCapacities, 
                App.PileReportData.Depths, 
                App.PileReportData.SideResistances,
                App.PileReportData.BaseResistances, 
                App.PileReportData.GroundwaterOptional);

            var g_container = new DataBand();
            g_container.CreateUniqueName();
            g_container.Height = height;

            var g_picture = new PictureObject();
            g_picture.CreateUniqueName();
            g_picture.Image = zgc.MasterPane.GetImage();
            g_picture.Top = 20;
            g_picture.Left = 2;
            g_picture.SizeMode = PictureBoxSizeMode.AutoSize;
            g_container.AddChild(g_picture);

            g_page.Bands.Add(g_container);

            // П3 - таблица
            for (int i = 1; i < App.PileReportData.Depths.Count; i += 47)
            {
                var tuples = YieldPileTableTuples(47, i);

                var page_next = new ReportPage();
                page_next.CreateUniqueName();
                SetDefaultPageMargin(page_next);
                rpt.Pages.Add(page_next);

                var band_next = new DataBand();
                band_next.CreateUniqueName();
                band_next.Height = height;
                page_next.Bands.Add(band_next);

                AddTableEx(band_next, 4, tuples, 0, 0, widthNarrow + 1);

            }
		}

		/// <summary>
		/// Always starts with "depth", then appends parameter names in rep_ord order. Rows with a
		/// null rep_ord are skipped. With no matching rows, the result is just "depth".
		/// </summary>
		public string GetFields(string eqtype)
		{
			string fields = "depth";
			ResultData rd = App.db.OpenSQLP("select pt.nm from paramtypes pt join rmm_eqtypes_paramtypes etpt " +
											"on pt.id = etpt.link_paramtypes join equiptypes et on etpt.link_eqtypes = et.id " +
											"where et.nm = @p1 and etpt.rep_ord is not null order by etpt.rep_ord", new object[] { eqtype });
			foreach (DataRow row in rd.Data.Rows)
				fields += ", " + row["nm"].ToString();
			return fields;
		}
		
			/// <summary>
        /// Служебный метод, вставляет в таблицу данные двумерного массива
        /// </summary>
        /// <param name="band">Полоса данных</param>
        /// <param name="colCount">Количество колонок</param>
        /// <param name="src">Массив данных</param>
        /// <param name="left">Отступ слева</param>
        /// <param name="top">Отступ сверху</param>
        /// <param name="width">Ширина таблицы</param>
        /// <returns>Таблица</returns>
        private TableObject AddTableEx(
            DataBand band,
            int colCount,
            IEnumerable<IEnumerable<object>> src,
            float left,
            float top,
            float width)
        {
            //создаём объект "таблица"
            var tbl = new TableObject();
            //задаем имя
            tbl.CreateUniqueName();
            //задаем ширину таблицы
            tbl.Width = width;
            //задаем отступ по верхней оси
            tbl.Top = top;
            //задаем отступ по левой оси
            tbl.Left = left;
            // Every column gets an equal share. With width 400 and 4 columns, each is 100.
            var colWidth = width / colCount;

            //создаем колонки, сколько ввел пользователь и ширину согласно значению
            for (var i = 1; i <= colCount; i++)
                tbl.AddChild(GetCol(colWidth));
            //добавляем строки

            foreach (var data in src)
            {
                // Each row is 20 high, and it gets one cell per item in data, whatever colCount
                // is.
                tbl.AddChild(GetRowEx(data, 20, HorzAlign.Left, width));
            }
            band.AddChild(tbl);

            return tbl;
        }

        /// <summary>
        /// Служебный метод, добавляет в страницу отчетов колонку с заголовком и данными
        /// </summary>
        /// <param name="page">Страница отчета</param>
        /// <param name="sql">SQL-запрос, выбирающий данные</param>
        /// <param name="prms">Параметры запроса</param>
        /// <param name="datasetnm">Имя набора данных</param>
        /// <param name="width">Ширина</param>
        /// <param name="height">Высота</param>
        /// <param name="headheight">Высота строки заголовков</param>
        /// <param name="align">Выравнивание, 0 - по центру, 1 - по левому краю</param>
        /// <param name="left">Отступ слева</param>
        /// <param name="top">Отступ сверху</param>
        /// <param name="dt">Таблица, с данными</param>
        /// <param name="SingleHeader">Выводить один хедер над всеми колонками</param>
        private void AddTable(ReportPage page, string sql, object[] prms, string datasetnm, float width = 650, float
		height = 20, float headheight = 50, int align = 0, int left = 0, int top = 0, System.Data.DataTable dt = null, bool SingleHeader = false)
		{
			//создаём объект "полоса данных"
			DataBand band = new DataBand();
			//задаем имя
			band.CreateUniqueName();
			//задаем высоту
			band.Height = height;
			//задаем ширину
			band.Width = width;
			//задаем отступ
			band.Left = left;
			//задаем отступ
			band.Top = top;
			//задаем вид
			if (!FrameCell && top == 0)
				band.EvenStyle = "EvenStyle";
			//если передали sql-запрос, значит есть и параметры
			ResultData rd;
			// An empty sql leaves the table to come only from dt, so a caller must pass either a
			// non-empty query or a table. A query result is used only when dt is null.
			if (sql != "")
			{
				rd = App.db.OpenSQLP(sql, prms);
				//если таблицу не передали, берем данные запроса
				if (dt == null)
					dt = rd.Data;
			}
			//создаём объект "таблица"
			TableObject tbl = new TableObject();
			//задаем имя
			tbl.CreateUniqueName();
			//задаем ширину таблицы
			tbl.Width = width;
			//задаем отступ по верхней оси
			tbl.Top = top;
			//добавляем таблицу
			band.AddChild(tbl);
			//количество колонок
			int colCount = dt.Columns.Count;
			//ширину колонок равную делению ширины таблицы на кол-во колонок
			float colWidth = width / colCount;
			//создаём объект "таблица"
			TableObject tbl2 = new TableObject();
			//задаем имя
			tbl2.CreateUniqueName();
			//задаем ширину таблицы
			tbl2.Width = width;
			//задаем отступ по левой оси
			tbl2.Left = left;
			//задаем отступ по верхней оси
			tbl2.Top = top;
			//задаем высоту
			tbl2.Height = headheight;
			//создаем колонки, сколько ввел пользователь и ширину согласно значению
			for (int i = 1; i <= colCount; i++)
			{
				tbl2.AddChild(GetCol(colWidth));
			}
			//добавляем строку
			tbl2.AddChild(GetFixedRow(dt.Columns, colWidth, headheight, align, SingleHeader));

			// The header table sits in a DataHeaderBand that repeats on every page, so long data
			// keeps its column titles.
			band.Header = new DataHeaderBand();
			band.Header.Height = headheight;
			band.Header.Width = width;
			band.Header.Left = left;
			band.Header.Top = top;
			band.Header.CreateUniqueName();
			band.Header.Objects.Add(tbl2);
			HeaderFooterBandBase hfband = (HeaderFooterBandBase)band.Header;
			hfband.RepeatOnEveryPage = true;
			// With framed cells or a nonzero top, the style goes on the header table. Otherwise it
			// goes on the header band, matching the EvenStyle set on the data band above.
			if (FrameCell || top > 0)
			{
				tbl2.Style = "EvenStyle";
			}
			else
			{
				band.Header.Style = "EvenStyle";
			}
			for (int i = 1; i <= colCount; i++)
			{
				//добавляем колонку
				tbl.AddChild(GetCol(colWidth));
			}
			//добавляем строку
			tbl.AddChild(GetRow(dt.Columns, datasetnm, height, align, width));
			//регистрируем данные в отчете
			rpt.RegisterData(dt, datasetnm);
			//включаем набор данных в отчет
			rpt.GetDataSource(datasetnm).Enabled = true;
			//среди страниц отчета ( через rpt.Pages )
			//находим страницу с заданным именем
			//и добавляем в неё полосу данных
			band.DataSource = rpt.GetDataSource(datasetnm);
			page.Bands.Add(band);
		}

        /// <summary>
        /// Служебный метод, добавляет в страницу отчетов колонку с заголовком и данными
        /// </summary>
        /// <param name="page">Страница отчета</param>
        /// <param name="sql">SQL-запрос, выбирающий данные</param>
        /// <param name="prms">Параметры запроса</param>
        /// <param name="datasetnm">Имя набора данных</param>
        /// <param name="width">Ширина</param>
        /// <param name="height">Высота</param>
        /// <param name="headheight">Высота строки заголовков</param>
        /// <param name="align">Выравнивание, 0 - по центру, 1 - по левому краю</param>
        /// <param name="left">Отступ слева</param>
        /// <param name="top">Отступ сверху</param>
        private void AddLitTable(ReportPage page, string sql, object[] prms, string datasetnm, float width = 650, float
		height = 50, float headheight = 50, int align = 1, int left = 0, int top = 0, bool SingleHeader = false)
		{
			//создаём объект "полоса данных"
			DataBand band = new DataBand();
			//задаем имя
			band.CreateUniqueName();
			//задаем высоту
			band.Height = height;
			//задаем ширину
			band.Width = width;
			//задаем отступ
			band.Left = left;
			//задаем отступ
			band.Top = top;
			//задаем вид
			if (!FrameCell && top == 0)
				band.EvenStyle = "EvenStyle";
			//если передали sql-запрос, значит есть и параметры
			System.Data.DataTable dt = null;
			ResultData rd;
			// This method has no dt parameter, so sql must be non-empty. Otherwise dt stays null
			// and the column count throws.
			if (sql != "")
			{
				rd = App.db.OpenSQLP(sql, prms);
				dt = rd.Data;
			}
			//создаём объект "таблица"
			TableObject tbl = new TableObject();
			//задаем имя
			tbl.CreateUniqueName();
			//задаем ширину таблицы
			tbl.Width = width;
			//задаем отступ по верхней оси
			tbl.Top = top;
			//добавляем таблицу
			band.AddChild(tbl);
			//количество колонок
			int colCount = dt.Columns.Count;
			//ширину колонок равную делению ширины таблицы на кол-во колонок
			float colWidth = width / colCount;
			//создаём объект "таблица"
			TableObject tbl2 = new TableObject();
			//задаем имя
			tbl2.CreateUniqueName();
			//задаем ширину таблицы
			tbl2.Width = width;
			//задаем отступ по левой оси
			tbl2.Left = left;
			//задаем отступ по верхней оси
			tbl2.Top = top;
			//задаем высоту
			tbl2.Height = headheight;
			//создаем колонки, сколько ввел пользователь и ширину согласно значению
			for (int i = 1; i <= colCount; i++)
			{
				tbl2.AddChild(GetCol(colWidth));
			}
			//добавляем строку
			tbl2.AddChild(GetFixedRow(dt.Columns, colWidth, headheight, align, SingleHeader));

			band.Header = new DataHeaderBand();
			band.Header.Height = headheight;
			band.Header.Width = width;
			band.Header.Left = left;
			band.Header.Top = top;
			band.Header.CreateUniqueName();
			band.Header.Objects.Add(tbl2);
			HeaderFooterBandBase hfband = (HeaderFooterBandBase)band.Header;
			hfband.RepeatOnEveryPage = true;
			if (FrameCell || top > 0)
			{
				tbl2.Style = "EvenStyle";
			}
			else
			{
				band.Header.Style = "EvenStyle";
			}
			//создаём колонки

			for (int i = 1; i <= colCount; i++)
			{
				//добавляем колонку
				tbl.AddChild(GetCol(colWidth));
			}
			//добавляем строки
			tbl.AddChild(GetLitRow(dt.Columns, datasetnm, height, align, width));
			//регистрируем данные в отчете
			rpt.RegisterData(dt, datasetnm);
			//включаем набор данных в отчет
			rpt.GetDataSource(datasetnm).Enabled = true;
			//среди страниц отчета ( через rpt.Pages )
			//находим страницу с заданным именем
			//и добавляем в неё полосу данных
			band.DataSource = rpt.GetDataSource(datasetnm);
			page.Bands.Add(band);
		}

		/// <summary>
		/// Получает строку данных
		/// </summary>
		private TableRow GetRow(System.Data.DataColumnCollection cols, string datasetnm, float height, int align,
		float width)
		{
			//создаём объект "строка таблицы"
			TableRow row = new TableRow();
			//задаем имя
			row.CreateUniqueName();
			//высота строки
			row.Height = height;
			//ширина строка
			row.Width = width;
			foreach (DataColumn col in cols)
			{
				//создаём объект "ячейка данных таблицы"
				TableCell cell = new TableCell();
				cell.CreateUniqueName();
				//задаем текст ячейке
				cell.Text = "[" + datasetnm + "." + col.ColumnName + "]";
				if (!FrameCell)
				{
					cell.Border.Lines = BorderLines.None;
				}
				else
				{
					cell.Border.Lines = BorderLines.Left | BorderLines.Right |
										BorderLines.Top | BorderLines.Bottom;
				}
				if (align == 0) //центрируем
				{
					cell.HorzAlign = HorzAlign.Center;
				}
				else if (align == 1) //выравнивание по левому краю
				{
					cell.HorzAlign = HorzAlign.Left;
				}
				//выравнивание по вертикали
				cell.VertAlign = VertAlign.Center;
				//шрифт
				cell.Font = RepFonts[3];
				row.AddChild(cell);
			}
			return row;
		}

		private TableRow GetRowEx(IEnumerable<object> src, float height, HorzAlign align, float width)
		{
			//создаём объект "строка таблицы"
			TableRow row = new TableRow();
			//задаем имя
			row.CreateUniqueName();
			//высота строки
			row.Height = height;
			//ширина строка
			row.Width = width;
			foreach (var o in src)
			{
				//создаём объект "ячейка данных таблицы"
				TableCell cell = new TableCell();
				cell.CreateUniqueName();
				//задаем текст ячейке
				cell.Text = o.ToString();
				if (!FrameCell)
				{
					cell.Border.Lines = BorderLines.None;
				}
				else
				{
					cell.Border.Lines = BorderLines.Left | BorderLines.Right |
										BorderLines.Top | BorderLines.Bottom;
				}
				cell.HorzAlign = align;
				//выравнивание по вертикали
				cell.VertAlign = VertAlign.Center;
				//шрифт
				cell.Font = RepFonts[3];
				row.AddChild(cell);
			}
			return row;
		}

		private TableRow GetLitRow(System.Data.DataColumnCollection cols, string datasetnm, float height, int
		align, float width)
		{
			//создаём объект "строка таблицы"
			TableRow row = new TableRow();
			//задаем имя
			row.CreateUniqueName();
			// MinHeight, not Height, lets the row grow taller than height when cell text wraps.
			row.MinHeight = height;
			//ширина строка
			row.Width = width;
			foreach (DataColumn col in cols)
			{
				//создаём объект "ячейка данных таблицы"
				TableCell cell = new TableCell();
				cell.CreateUniqueName();
				//задаем текст ячейке
				cell.Text = "[" + datasetnm + "." + col.ColumnName + "]";
				if (!FrameCell)
				{
					cell.Border.Lines = BorderLines.None;
				}
				else
				{
					cell.Border.Lines = BorderLines.Left | BorderLines.Right |
										BorderLines.Top | BorderLines.Bottom;
				}
				if (align == 0) //центрируем
				{
					cell.HorzAlign = HorzAlign.Center;
				}
				else if (align == 1) //выравнивание по левому краю
				{
					cell.HorzAlign = HorzAlign.Left;
				}
				//выравнивание по вертикали
				cell.VertAlign = VertAlign.Center;
				//шрифт
				cell.Font = RepFonts[3];
				row.AddChild(cell);
			}
			return row;
		}


		/// <summary>
		/// Создает строку и возвращает ее объект
		/// </summary>
		/// <param name="cols">Содержит коллекцию колонок DataColumnCollection</param>
		/// <param name="width">Ширина колонки</param>
		/// <param name="height">Высота строки</param>
		/// <returns></returns>
		private TableRow GetFixedRow(System.Data.DataColumnCollection cols, float width, float height, int align, bool
		SingleHeader)
		{
			// The align argument is always overridden, so header cells are always centred.
			align = 0;
			TableRow row = new TableRow();
			row.CreateUniqueName();
			row.Height = height;
			if (!SingleHeader)
			{
				foreach (
					DataColumn col in
						cols)
				{
					TableCell cell = new TableCell();
					cell.CreateUniqueName();
					// Each header cell text is looked up in the dictionary as "RTH_" plus the
					// column name.
					cell.Text = App.Dict.GetValue("RTH_" + col.ColumnName).ToString();
					if (!FrameCell)
					{
						cell.Border.Lines = BorderLines.None;
					}
					else
					{
						cell.Border.Lines = BorderLines.Left | BorderLines.Right |
											BorderLines.Top | BorderLines.Bottom;
					}
					if (align == 0) //центрируем
					{
						cell.HorzAlign = HorzAlign.Center;
					}
					else if (align == 1) //выравнивание по левому краю
					{
						cell.HorzAlign = HorzAlign.Left;
					}
					//выравнивание по вертикали
					cell.VertAlign = VertAlign.Center;
					//шрифт
					cell.Font = RepFonts[2];
					row.AddChild(cell);
				}
			}
			else
			{
				// In single-header mode, one cell spans all columns and takes its text from the
				// first column's name only.
				var cell = new TableCell();
				cell.CreateUniqueName();
				cell.Text = App.Dict.GetValue("RTH_" + cols[0].ColumnName).ToString();
				cell.ColSpan = cols.Count;
				if (!FrameCell)
				{
					cell.Border.Lines = BorderLines.None;
				}
				else
				{
					cell.Border.Lines = BorderLines.Left | BorderLines.Right |
										BorderLines.Top | BorderLines.Bottom;
				}
				if (align == 0 || SingleHeader) //центрируем
				{
					cell.HorzAlign = HorzAlign.Center;
				}
				else if (align == 1) //выравнивание по левому краю
				{
					cell.HorzAlign = HorzAlign.Left;
				}
				//выравнивание по вертикали
				cell.VertAlign = VertAlign.Center;
				//шрифт
				cell.Font = RepFonts[2];
				row.AddChild(cell);
			}

			return row;
		}

		///<summary>
		///Описывает ширину колонки в таблице отчета
		///</summary>
		///<param name="width">Ширина колонки</param>
		private TableColumn GetCol(float width)
		{
			//колонка
			TableColumn col = new TableColumn();
			col.CreateUniqueName();
			//задаем ширину колонки
			col.Width = width;
			//возвращаем колонку
			return col;
		}

		private ReportTitleBand GetTitleShallow(TestPlace tp, string nm, float width)
		{
			ReportTitleBand titleBand = new ReportTitleBand();

			float lftMarg = 270;
			// The second info column starts halfway across the space right of the logo. With width
			// 650, it starts at (650 − 270) / 2 + 270 = 460.
			float lftMarg20 = (width-lftMarg)/2+lftMarg;
			float wdth20;
			// With a test place, the info area is split into two columns of 190 each at width 650.
			// Without one, the first column takes the full 380.
			if (tp != null)
			{
				wdth20 = (width - lftMarg) / 2;
			} else
			{
				wdth20 = width - lftMarg;
			}

			titleBand.CreateUniqueName();
			titleBand.Height = 106;
			titleBand.Border.Lines = BorderLines.Bottom;
			titleBand.Border.BottomLine.Color = Color.Black;
			titleBand.Border.BottomLine.Width = 2;
			PictureObject logo = new PictureObject();
			logo.CreateUniqueName();
			logo.Image = logobmp;
			logo.Top = 30;
			logo.Left = 2;
			logo.Height = 50;
			// Keeps the logo's aspect ratio at a height of 50. A 200×100 image gets a width of
			// 100.
			logo.Width = (float)logobmp.Width / logobmp.Height * logo.Height;
			// A logo wider than 260 is capped at that width, and its height is scaled down to keep
			// the ratio.
			if (logo.Width > lftMarg - 10)
			{
				logo.Width = lftMarg - 10;
				logo.Height = logo.Width / logobmp.Width * logobmp.Height;
			}
			logo.SizeMode = PictureBoxSizeMode.StretchImage;
			titleBand.AddChild(logo);

			TextObject title = GetText(0, 0, nm, RepFonts[0], width, 30);
			title.HorzAlign = HorzAlign.Center;
			titleBand.AddChild(title);

			// The four left-column lines sit at tops 30, 49, 68 and 87, one per 19-high row, and
			// fit inside the band height of 106.
			titleBand.AddChild(GetText(30, lftMarg, App.Dict.GetValue("RH_PRJ").ToString() + " " + App.prj.nm, RepFonts[1], wdth20, 19));
			titleBand.AddChild(GetText(49, lftMarg, App.Dict.GetValue("RH_CUST").ToString(), RepFonts[1], wdth20, 19));
			titleBand.AddChild(GetText(68, lftMarg, App.Dict.GetValue("RH_PRJNUM").ToString() + " " + App.prj.ordernum, RepFonts[1], wdth20, 19));
			titleBand.AddChild(GetText(87, lftMarg, App.Dict.GetValue("RH_DATE").ToString() + " " + DateTime.Now.ToString(), RepFonts[1], wdth20, 19));

			if (tp != null)
			{
				App.db.OpenSQLP("select id, length, width, height  from SHALLOWCAPACITYINFO  where testplace = @p1", new object[] { tp.id });
				titleBand.AddChild(GetText(30, lftMarg20, App.Dict.GetValue("RH_TPNUM").ToString() + " " + tp.nm, RepFonts[1], wdth20, 19));
				// The groundwater line uses the test found by this test place, so one must exist
				// for tp.id.
				titleBand.AddChild(GetText(49, lftMarg20,
					App.Dict.GetValue("RH_TPGW").ToString() + " " +
					App.prj.GetTestByTestplace(tp.id).GetGwLevel().ToString() + " " +
					App.Dict.GetValue("UNT_M").ToString(), RepFonts[1], wdth20, 19));
				titleBand.AddChild(GetText(68, lftMarg20,
					App.Dict.GetValue("RH_TPREL").ToString() + " " +
					tp.z.ToString() + " " +
					App.Dict.GetValue("UNT_M").ToString(), RepFonts[1], wdth20, 19));
				titleBand.AddChild(GetText(87, lftMarg20,
					App.Dict.GetValue("RH_TPDEPTH").ToString() + " " +
					tp.testdepth.ToString() + " " +
					App.Dict.GetValue("UNT_M").ToString(), RepFonts[1], wdth20, 19));
			}

			return titleBand;
		}
	}
}
