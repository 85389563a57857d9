/*
 * Holds fixed values for data-field page handling: XML header and namespace strings, default name
 * prefixes, the page limit, the page set names, special sample page numbers, and two tables of
 * LimitedDataFieldData. Each table entry is built by the constructor, which stores a version
 * string and a cell size, and then by one CreatePartsAttributeSet call on the same object, which
 * fills its attribute array and returns that object. This lets an entry be built and filled inside
 * one list initializer. The graph table uses the DATA_FIELD_GRAPH overload and the number table
 * uses the DATA_FIELD_NUMBER overload.
 */
using DeviceApp.Common;
using DeviceApp.Properties;
using DeviceApp.View.DataFieldLayouts;
using System.Collections.Generic;
using System.Linq;

namespace DeviceApp.Model.DataField
{
	/// <summary>
	/// サンプル表示定数
	/// </summary>
	public static class Define
	{
		/// <summary>
		/// XML 処理命令 Key
		/// </summary>
		public static readonly string PROCESSING_INSTRUCTION_KEY = "xml";

		/// <summary>
		/// XML 処理命令 Value
		/// </summary>
		public static readonly string PROCESSING_INSTRUCTION_VALUE = "version='1.0' encoding='UTF-8' standalone='no'";

		/// <summary>
		/// Namespace XSI Key
		/// </summary>
		public static readonly string NAMESPACE_XSI_KEY = "xsi";

		/// <summary>
		/// Namespace XSI Value
		/// </summary>
		public static readonly string NAMESPACE_XSI_VALUE = "http://www.w3.org/2001/XMLSchema-instance";

		/// <summary>
		/// 以下をDefaultの要素とする
		/// サンプル ページ プレフィクス
		/// </summary>
		public static readonly string SAMPLE_PAGE_PREFIX = "SamplePage";

		/// <summary>
		/// 以下をDefaultの要素とする
		    /// デフォルト ページセット プレフィクス
		/// 
		/// </summary>
		public static readonly string DEFAULT_PAGE_SET_PREFIX = "DefaultPageSet";

		/// <summary>
		/// 以下をDefaultの要素とする
		/// デフォルト レイアウト プレフィクス
		/// </summary>
		public static readonly string DEFAULT_LAYOUT_PREFIX = "DefaultLayout";

		/// <summary>
		/// PAGE 最大表示フィールド数
		/// </summary>
		public static readonly int CYCLE_COMPUTER_MAX_PAGE_COUNT = 10;

		/// <summary>
		/// ページセット トレーニング設定固定文字
		/// </summary>
		public static readonly string CYCLE_COMPUTER_TRAINING_PAGESET_FIXED = "Training";

		/// <summary>
		/// ページセット固定文字
		/// </summary>
		public static readonly string CYCLE_COMPUTER_PAGESET_FIXED = "PageSet";

		/// <summary>
		/// 最大設定データ数
		/// </summary>
		public static readonly IReadOnlyList<string> CYCLE_COMPUTER_PAGESET = new List<string>()
		{
			"PageSet1", "PageSet2", "PageSet3", "PageSet4", "PageSet5", "PageSet6", "Training"
		};

		/// <summary>
		/// サンプル画面サンプルページ番号特殊用リスト
		/// </summary>
		public static readonly IList<int> HasWindVelocitySamplePageNumberList = new List<int>()
		{
			90, 91, 92, 106
		};

		/// <summary>
		/// 制限付き - 追加データフィールドグラフィカル
		/// </summary>
		public static readonly IReadOnlyList<LimitedDataFieldData> GraphicalLimitedDataFieldDataList =
			new List<LimitedDataFieldData>()
			{
				// コース
				new LimitedDataFieldData("P_003.000", DataFieldLayoutCellSize.C6R4)
					.CreatePartsAttributeSet(DATA_FIELD_GRAPH.Course),

				// ラップ一覧
				new LimitedDataFieldData("P_004.000", DataFieldLayoutCellSize.ALL)
					.CreatePartsAttributeSet(DATA_FIELD_GRAPH.LapList),

				// キューシート(ターン)
				new LimitedDataFieldData(ProtocolVersionProperties.DFRenewalCueSheetProtocolVersion, DataFieldLayoutCellSize.ALL)
					.CreatePartsAttributeSet(DATA_FIELD_GRAPH.CueSheet, new Dictionary<string, string>() {
						{ "DisplayType", "TURN" }
					}),

				// キューシート(キュー)
				new LimitedDataFieldData(ProtocolVersionProperties.DFRenewalCueSheetProtocolVersion, DataFieldLayoutCellSize.ALL)
					.CreatePartsAttributeSet(DATA_FIELD_GRAPH.CueSheet, new Dictionary<string, string>() {
						{ "DisplayType", "CUE" }
					}),

				// CdA登録値
				new LimitedDataFieldData("P_004.003", DataFieldLayoutCellSize.ALL)
					.CreatePartsAttributeSet(DATA_FIELD_GRAPH.CdA)
			};

		/// <summary>
		/// 制限付き - 追加データフィールド数値
		/// </summary>
		public static readonly IReadOnlyList<LimitedDataFieldData> NumericalLimitedDataFieldDataList =
			new List<LimitedDataFieldData>()
			{	
				// バッテリー
				new LimitedDataFieldData("P_003.000")
					.CreatePartsAttributeSet(DATA_FIELD_NUMBER.Battery, "10"),

				// コース距離
				new LimitedDataFieldData(ProtocolVersionProperties.DFRenewalCourseProtocolVersion)
					.CreatePartsAttributeSet(DATA_FIELD_NUMBER.Course, "6"),

				// 残りコース距離
				new LimitedDataFieldData(ProtocolVersionProperties.DFRenewalCourseProtocolVersion)
					.CreatePartsAttributeSet(DATA_FIELD_NUMBER.Course, "7"),

				// 平均勾配
				new LimitedDataFieldData("P_004.002")
					.CreatePartsAttributeSet(DATA_FIELD_NUMBER.Course, "8"),

				// 残り平均勾配
				new LimitedDataFieldData("P_004.002")
					.CreatePartsAttributeSet(DATA_FIELD_NUMBER.Course, "9"),

				// 風向風速
				new LimitedDataFieldData("P_004.001")
					.CreatePartsAttributeSet(DATA_FIELD_NUMBER.WindInfo),

				// CdA
				new LimitedDataFieldData("P_004.002")
					.CreatePartsAttributeSet(DATA_FIELD_NUMBER.CdA)
			};
	}

	/// <summary>
	/// Pairs a version string and a cell size with the attribute array of one data field;
	/// LimitedPartsAttributeSet stays null until a CreatePartsAttributeSet overload is called on
	/// the object.
	/// </summary>
	public class LimitedDataFieldData
	{
		/// <summary>
		/// 制限付き - 追加データフィールドCell数
		/// </summary>
		public DataFieldLayoutCellSize LimitedCellSize { get; }
		/// <summary>
		/// 制限付き - 追加データフィールドPartsAttribute定義ペアコレクション
		/// </summary>
		public PartsAttributeSet[] LimitedPartsAttributeSet { get; private set; }
		/// <summary>
		/// 制限付き - 追加データフィールドバージョン閾値
		/// </summary>
		public string LimitedProtocolVersionThreshold { get; }

		/// <summary>
		/// ページ追加フィールドデータ
		/// </summary>
		/// <param name="limitedThreshold">制限付き - 追加データフィールドバージョン閾値</param>
		/// <param name="cellSizes">制限付き - 追加データフィールドCell数</param>
		public LimitedDataFieldData(string limitedThreshold, 
			DataFieldLayoutCellSize cellSizes = DataFieldLayoutCellSize.ALL)
		{
			// When no cell size is passed, DataFieldLayoutCellSize.ALL is used, as in every entry
			// of the number table.
			this.LimitedCellSize = cellSizes;
			this.LimitedProtocolVersionThreshold = limitedThreshold;
		}

		/// <summary>
		/// PartsAttribute定義生成
		/// </summary>
		/// <param name="dataCategory">DATA_FIELD_NUMBER</param>
		/// <param name="dataMode">DATA_FIELD_NUMBER mode文字列</param>
		/// <param name="displayMode">表示モード</param>
		/// <returns>制限付き - 追加データフィールド</returns>
		public LimitedDataFieldData CreatePartsAttributeSet(
			DATA_FIELD_NUMBER dataCategory, string dataMode = null, string displayMode = null)
		{
			// The Ndatatype attribute always comes first; for example Battery with mode "10"
			// yields Ndatatype then datamode "10", while WindInfo with no mode yields Ndatatype
			// alone.
			List<PartsAttributeSet> attributeList = new List<PartsAttributeSet>()
			{
				new PartsAttributeSet() { Name = "Ndatatype", Value = dataCategory.ToNdataType() }
			};

			if (dataMode != null)
			{
				attributeList.Add(new PartsAttributeSet() { Name = "datamode", Value = dataMode });

				// displaymode is nested under datamode, so a display mode passed together with a
				// null data mode is dropped.
				if (displayMode != null)
				{
					attributeList.Add(new PartsAttributeSet() { Name = "displaymode", Value = displayMode });
				}
			}

			// Each call replaces the whole array instead of appending to it, so after a second
			// call only the attributes of the last call remain.
			this.LimitedPartsAttributeSet = attributeList.ToArray();

			// Returning the same instance lets the call be chained straight after the constructor
			// in the list initializers.
			return this;
		}

		/// <summary>
		/// PartsAttribute定義生成
		/// </summary>
		/// <param name="graphType">DATA_FIELD_GRAPH</param>
		/// <param name="pairs">PartsAttribute定義ペアコレクション</param>
		/// <returns>制限付き - 追加データフィールド</returns>
		public LimitedDataFieldData CreatePartsAttributeSet(
			DATA_FIELD_GRAPH graphType, IDictionary<string, string> pairs = null)
		{
			// GraphType always comes first, followed by one attribute per dictionary pair; the two
			// cue sheet entries differ only in their DisplayType pair, TURN or CUE.
			List<PartsAttributeSet> attributeList = new List<PartsAttributeSet>()
			{
				new PartsAttributeSet() { Name = "GraphType", Value = graphType.ToGraphType() }
			};

			// A null dictionary gives a single GraphType attribute, as for the course, lap list
			// and CdA entries.
			if (pairs != null)
			{
				foreach (KeyValuePair<string, string> pair in pairs)
				{
					// Dictionary keys become attribute names exactly as given, so the caller
					// decides the spelling, such as DisplayType.
					attributeList.Add(new PartsAttributeSet() { Name = pair.Key, Value = pair.Value });
				}
			}

			// As in the number overload, the array is replaced rather than extended.
			this.LimitedPartsAttributeSet = attributeList.ToArray();

			return this;
		}
	}
}
