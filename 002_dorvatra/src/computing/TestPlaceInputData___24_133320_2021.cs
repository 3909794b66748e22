/*
 * Builds the per-test-place input for a calculation under the СП24_13330_2021 types.
 * FetchFromGlobalData reads the test from App.prj, takes the groundwater level and turns the
 * depth-sorted layers into LayerInfo records. ExtractImmediateLayerInfo then copies those records,
 * one to one and in the same order, into the layer element array that those types expect.
 */
using System.Collections.Generic;
using System.Linq;
using dorvatra.models;

namespace dorvatra.computing
{
	/// <summary>
	/// Входные данные расчета для одного шурфа
	/// </summary>
	class TestPlaceInputData_СП24_133320_2021
	{
		/// <summary>
		/// Уровень грунтовых вод
		/// </summary>
		public double GroundwaterLevel { get; private set; }

		public IReadOnlyList<LayerInfo> LayersInfo { get; private set; }

		/// <summary>
		/// Создает входные данные по одному шурфу на основе данных из базы
		/// </summary>
		public static TestPlaceInputData_СП24_133320_2021 FetchFromGlobalData(int testPlaceId)
		{
			Test test = App.prj.GetTestPlace(testPlaceId).GetTest();

			double groundWater = FetchGroundwaterLevel(testPlaceId);

			var layersInfo = new List<LayerInfo>(test.layers.Count);

			// The object gets the same list reference before the loop, so layers added below still
			// show up in LayersInfo.
			var data = new TestPlaceInputData_СП24_133320_2021(groundWater, layersInfo);

			// заполняем слои

			double prevLayerLevel = 0.0;
			// Sorting by depth makes each depth a layer's bottom, and its thickness is measured
			// from the previous depth, starting at 0. Depths 2.0 and 5.5 give thicknesses 2.0 and
			// 3.5. Equal depths give zero thickness.
			foreach (var layer in test.layers.OrderBy(x => x.depth))
			{
				int soilClass = App.soiltypes.GetSoilTypeClass(layer.soiltype);
				// Only class 2 becomes Sand. Every other class value becomes Clay.
				var mySoilType = soilClass == 2 ? СП24_SoilType.Sand : СП24_SoilType.Clay;

				var layerLevel = layer.depth;
				var layerThickness = layerLevel - prevLayerLevel;
				prevLayerLevel = layerLevel;

				var layerInfo = new LayerInfo();
				layerInfo.Depth = layerLevel;
				layerInfo.Thickness = layerThickness;

                layerInfo.FrontResistance = 1000.0 * layer.GetParamVal("qc"); // из МПа делаем кПа
                layerInfo.SideResistance = layer.GetParamVal("fs");
                
                layerInfo.SoilType = mySoilType;

				layersInfo.Add(layerInfo);
			}

			return data;
		}

		private TestPlaceInputData_СП24_133320_2021(double groundWaterLevel, List<LayerInfo> layers)
		{
			GroundwaterLevel = groundWaterLevel;
			LayersInfo = layers;
		}

		/// <summary>
		/// Возвращает минимальный уровень грунтовых вод, или +бесконечность, если воды нет
		/// </summary>
		static double FetchGroundwaterLevel(int testPlaceId)
		{
			var levels = App.prj.GetTestPlace(testPlaceId).GetTest().GetGwLevels();

			// With no levels recorded, the result is +infinity, so every layer depth compares as
			// above the water.
			return levels.Count > 0
				? levels.Min()
				: double.PositiveInfinity;
		}

		/// <summary>
		/// Builds a new array on each call, with element i matching LayersInfo[i], so it is ordered
		/// by ascending depth.
		/// </summary>
		public СП24_13330_2021.InputData_РасчетПоНесущейСпособности_ПоРезультатамСтатическогоЗондирования.InputDataElement_ДанныеЗондированияСлоя[] ExtractImmediateLayerInfo()
		{
			int layersCount = LayersInfo.Count;

			var soilsSecondary = new СП24_13330_2021.InputData_РасчетПоНесущейСпособности_ПоРезультатамСтатическогоЗондирования.InputDataElement_ДанныеЗондированияСлоя[layersCount];

			for (int i = 0; i < layersCount; i++)
			{
				var layer = this.LayersInfo[i];

				СП24_13330_2021.InputData_РасчетПоНесущейСпособности_ПоРезультатамСтатическогоЗондирования.InputDataElement_ДанныеЗондированияСлоя soil;
				{
					soil = new СП24_13330_2021.InputData_РасчетПоНесущейСпособности_ПоРезультатамСтатическогоЗондирования.InputDataElement_ДанныеЗондированияСлоя();
					// Mirrors the mapping at fetch time: Clay becomes Глинистый and anything else
					// becomes Песчаный.
					soil.Песчаность = (layer.SoilType == СП24_SoilType.Clay) ? СП24_13330_2021.ПесчаныйИлиГлинистыйГрунт.Глинистый : СП24_13330_2021.ПесчаныйИлиГлинистыйГрунт.Песчаный;
					soil.ТолщинаСлоя__м = layer.Thickness;
					soil.Глубина__м = layer.Depth;

					soil.ЛобовоеСопротивление__кПа = layer.FrontResistance; // кПа
					soil.БоковоеСопротивление__кПа = layer.SideResistance; // кПа
				}

				soilsSecondary[i] = soil;
			}

			return soilsSecondary;
		}
	}

}
