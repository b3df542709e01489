/*
 * A WPF tool window that takes dynamic text typed by the user, fills each parameter the parser
 * expects with a sample game object, and shows the parsed result. On the first render it starts
 * the engine, creates a new game and picks a player house. It then builds a keyed list of test
 * values and shows them in a side panel. Every edit to the input asks the parser for its
 * parameters again, rebuilds one combo box per parameter and re-renders the output. Chosen keys
 * are remembered per parameter name until Randomize clears them.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Creator;
using Telmetra.StarDynasties.Engine.Simulation;
using Telmetra.StarDynasties.Engine.Simulation.Core;
using Telmetra.StarDynasties.Engine.Simulation.Roles;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telmetra.StarDynasties.Creator
{
	public partial class DynamicTextTesterWindow : Window
	{
		/// <summary>
		/// Created in the first ContentRendered; the input box is enabled only after this is set.
		/// </summary>
		Game Game;
		Random Random = new Random();
		bool FirstLoad = true;
		/// <summary>
		/// Ordered on purpose: each parameter combo box lists these entries index for index, so a
		/// SelectedIndex maps straight back into this list. ResetParameters matches on key
		/// substrings such as "List", "Number" and "Role".
		/// </summary>
		List<KeyValuePair<string, object>> TestDataList = new List<KeyValuePair<string, object>>();
		/// <summary>
		/// Parameter name to test data key; survives text edits so a parameter keeps its value, and
		/// is cleared only by Randomize.
		/// </summary>
		Dictionary<string, string> ParameterTestDataMap = new Dictionary<string, string>();

		public DynamicTextTesterWindow()
		{
			InitializeComponent();

			// Follows the main window's font size; it is refreshed again on every activation.
			FontSize = Application.Current.MainWindow.FontSize;
			ContentRendered += DynamicTextTesterWindow_ContentRendered;
			Activated += DynamicTextTesterWindow_Activated;
		}

		void DynamicTextTesterWindow_Activated(object sender, EventArgs e)
		{
			FontSize = Application.Current.MainWindow.FontSize;
		}

		void DynamicTextTesterWindow_ContentRendered(object sender, EventArgs e)
		{
			// Guard so the costly game setup runs only once.
			if (FirstLoad)
			{
				Main.Start();
				Game = new Game(0, Difficulty.Normal, null, false, new ModSetup());
				// Uses the first enabled faction whose current leader is male and has a known
				// father; LINQ First throws if no faction matches.
				Faction playerFaction = Game.Galaxy.AllFactionList.First(f => f.IsEnabled && f.GetCurrentLeader().Father != null && f.GetCurrentLeader().Sex == BiologicalSex.Male);
				// Runs before GenerateTestData, which builds all its data around
				// Game.PlayerCharacter.
				Game.Domains.Get<CoreDom>().PlayerManagement.SetPlayerHouse(playerFaction.GetLeadingHouse(), false);
				GenerateTestData();
				// Needs TestDataList to be filled first.
				BuildTestDataControl();
				InputBox.IsEnabled = true;
				LoadingWarning.Visibility = Visibility.Collapsed;
				FirstLoad = false;
			}
		}

		void InputBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			ResetParameters();
		}

		void ResetParameters()
		{
			List<string> paramList = new List<string>();
			Game.ParsingManager.AppendExpectedParameters(InputBox.Text, paramList);
			// Fresh for each rebuild; the combo box handlers capture it, so a later selection
			// updates this same dictionary.
			Dictionary<string, object> dict = new Dictionary<string, object>();
			ParametersPanel.Children.Clear();

			for (int i = 0; i < paramList.Count; i++)
			{
				// Copies i for the lambdas below; they would otherwise all share one loop variable
				// and see its final value.
				int iClosure = i;
				StackPanel sp = new StackPanel();
				sp.Orientation = Orientation.Horizontal;
				ParametersPanel.Children.Add(sp);
				Label lParam = new Label();
				lParam.Content = paramList[i];
				lParam.Width = 150;
				sp.Children.Add(lParam);
				string testDataKey;

				// Only parameters with no remembered key get a guessed one.
				if (!ParameterTestDataMap.TryGetValue(paramList[i], out testDataKey))
				{
					// The first matching substring wins, so the order of tests matters. For
					// example, "HouseList" passes the "List" test before the "House" test and maps
					// to "HouseList", while an "AmountRole" parameter goes to a random Number key.
					// If no key matches, RandomElement returns null.
					if (paramList[i].Contains("PlayerCharacter"))
						testDataKey = "PlayerCharacter";
					else if (paramList[i].Contains("Amount"))
						testDataKey = RandomElement(TestDataList.Select(t => t.Key).Where(t => t.Contains("Number")));
					else if (paramList[i].Contains("List"))
					{
						if (paramList[i].Contains("House"))
							testDataKey = "HouseList";
						else if (paramList[i].Contains("System"))
							testDataKey = "SystemList";
						else if (paramList[i].Contains("Faction"))
							testDataKey = "FactionList";
						else if (paramList[i].Contains("Ruler") || paramList[i].Contains("Leader") || paramList[i].Contains("Baron") || paramList[i].Contains("Duke") || paramList[i].Contains("Archon"))
							testDataKey = "RulerList";
						else
							testDataKey = "CharList";
					}
					else if (paramList[i].Contains("Role"))
						testDataKey = RandomElement(TestDataList.Select(t => t.Key).Where(t => t.Contains("Role")));
					else if (paramList[i].Contains("House"))
						testDataKey = RandomElement(TestDataList.Select(t => t.Key).Where(t => t.Contains("House") && !t.Contains("List")));
					else if (paramList[i].Contains("System"))
						testDataKey = RandomElement(TestDataList.Select(t => t.Key).Where(t => t.Contains("System") && !t.Contains("List")));
					else if (paramList[i].Contains("Faction"))
						testDataKey = RandomElement(TestDataList.Select(t => t.Key).Where(t => t.Contains("Faction") && !t.Contains("List")));
					else if (paramList[i].Contains("Ruler") || paramList[i].Contains("Leader") || paramList[i].Contains("Baron") || paramList[i].Contains("Duke") || paramList[i].Contains("Archon"))
						testDataKey = RandomElement(TestDataList.Select(t => t.Key).Where(t => t.Contains("Ruler") && !t.Contains("List")));
					else
						testDataKey = RandomElement(TestDataList.Select(t => t.Key).Where(t => !t.Contains("PlayerCharacter") && !t.Contains("List") && !t.Contains("House") && !t.Contains("System") && !t.Contains("Faction") && !t.Contains("Number") && !t.Contains("Role")));

					ParameterTestDataMap[paramList[i]] = testDataKey;
				}

				// FirstOrDefault yields null when testDataKey is null or missing.
				dict[paramList[i]] = TestDataList.Where(t => t.Key == testDataKey).Select(t => t.Value).FirstOrDefault();
				ComboBox comboBox = new ComboBox();

				for (int j = 0; j < TestDataList.Count; j++)
					comboBox.Items.Add(TestDataList[j].Key + (TestDataList[j].Value is IEnumerable ? "" : "  - " + TestDataList[j].Value?.ToString()));

				// FindIndex gives -1 for a null key, which leaves the combo box with no selection.
				comboBox.SelectedIndex = TestDataList.FindIndex(t => t.Key == testDataKey);
				// Updates both the remembered key and the value, then re-renders only the output
				// without rebuilding the rows.
				comboBox.SelectionChanged += (s, ev) =>
				{
					if (comboBox.SelectedIndex != -1)
					{
						ParameterTestDataMap[paramList[iClosure]] = TestDataList[comboBox.SelectedIndex].Key;
						dict[paramList[iClosure]] = TestDataList[comboBox.SelectedIndex].Value;
						GenerateOutput(dict);
					}
				};
				sp.Children.Add(comboBox);
			}

			if (paramList.Count > 0)
			{
				Button randomize = new Button();
				randomize.Content = "Randomize";
				ParametersPanel.Children.Add(randomize);
				// Clearing the map makes every parameter get a new guess in the rebuild.
				randomize.Click += (s, e) =>
				{
					ParameterTestDataMap.Clear();
					ResetParameters();
				};
			}

			// Also runs with no parameters, so plain text still appears in the output.
			GenerateOutput(dict);
		}

		void GenerateOutput(Dictionary<string, object> dict)
		{
			try
			{
				OutputBox.Text = Game.ParsingManager.AppendParsedText(InputBox.Text, dict).ToString();
			}
			catch (Exception e)
			{
				// Parser errors go to the output box instead of escaping, so half-typed text does
				// not break the window.
				OutputBox.Text = e.Message + Environment.NewLine + e.StackTrace;
			}
		}

		void GenerateTestData()
		{
			TestDataList.Add(new KeyValuePair<string, object>("PlayerCharacter", Game.PlayerCharacter));

			KinshipDom kinshipDom = Game.Domains.Get<KinshipDom>();
			int count = 0;
			List<Character> charList = new List<Character>();

			// Adds up to 8 kin, each under its verbalised relationship label. If two kin share a
			// label, only the first is kept and the count does not rise. The first four added also
			// go into CharList.
			foreach (var close in kinshipDom.GetAllCloseKin(Game.PlayerCharacter))
			{
				if (close != Game.PlayerCharacter)
				{
					string key = kinshipDom.Verbalizer.VerbaliseRelationship(Game.PlayerCharacter, close).UpperFirst();

					if (!TestDataList.Any(t => t.Key == key))
					{
						TestDataList.Add(new KeyValuePair<string, object>(key, close));

						if (charList.Count < 4)
							charList.Add(close);

						count++;

						if (count == 8)
							break;
					}
				}
			}

			// Adds at most one character the player cannot see, the first one found.
			for (int i = 0; i < Game.Galaxy.AllCharacterList.Count; i++)
			{
				if (!Game.Galaxy.AllCharacterList[i].IsVisible())
				{
					TestDataList.Add(new KeyValuePair<string, object>("Unknown Character", Game.Galaxy.AllCharacterList[i]));
					break;
				}
			}

			TestDataList.Add(new KeyValuePair<string, object>("CharList", charList));

			int roleNum = 0;
			List<Character> rulerList = new List<Character>();

			// Skips rulers already added as kin; t.Value is typed object, so == compares
			// references. Keys run "Ruler", "Ruler2", "Ruler3" and so on, because concatenating
			// null adds nothing.
			foreach (Character character in Game.PlayerCharacter.KnownCharacterList.Where(c => c.IsRuler() && !TestDataList.Any(t => t.Value == c)))
			{
				roleNum++;
				rulerList.Add(character);
				TestDataList.Add(new KeyValuePair<string, object>("Ruler" + (roleNum == 1 ? null : roleNum.ToString()), character));

				// Stops once it has at least four rulers that cover archonate, duchy and barony
				// houses; otherwise it takes every matching known ruler.
				if (rulerList.Count >= 4)
					if (rulerList.Any(r => r.House.GetHouseType() == HouseType.Archonate))
						if (rulerList.Any(r => r.House.GetHouseType() == HouseType.Duchy))
							if (rulerList.Any(r => r.House.GetHouseType() == HouseType.Barony))
								break;
			}

			TestDataList.Add(new KeyValuePair<string, object>("RulerList", rulerList));

			VisibilityDom visibilityDom = Game.Domains.Get<VisibilityDom>();
			int houseNum = 0;
			List<House> houseList = new List<House>();

			// Keeps the first three visible houses as "House", "House2", "House3"; systems and
			// factions below follow the same pattern.
			foreach (var house in Game.Galaxy.HouseList.Where(h => visibilityDom.IsVisible(h)).Take(3))
			{
				houseNum++;
				houseList.Add(house);
				TestDataList.Add(new KeyValuePair<string, object>("House" + (houseNum == 1 ? null : houseNum.ToString()), house));
			}

			TestDataList.Add(new KeyValuePair<string, object>("HouseList", houseList));

			int systemNum = 0;
			List<StarSystem> systemList = new List<StarSystem>();

			foreach (var system in Game.Galaxy.AllStarSystemList.Where(s => visibilityDom.IsVisible(s)).Take(3))
			{
				systemNum++;
				systemList.Add(system);
				TestDataList.Add(new KeyValuePair<string, object>("System" + (systemNum == 1 ? null : systemNum.ToString()), system));
			}

			TestDataList.Add(new KeyValuePair<string, object>("SystemList", systemList));

			int factionNum = 0;
			List<Faction> factionList = new List<Faction>();

			foreach (var faction in Game.Galaxy.FactionList.Where(f => visibilityDom.IsVisible(f)).Take(3))
			{
				factionNum++;
				factionList.Add(faction);
				TestDataList.Add(new KeyValuePair<string, object>("Faction" + (factionNum == 1 ? null : factionNum.ToString()), faction));
			}

			TestDataList.Add(new KeyValuePair<string, object>("FactionList", factionList));

			// Covers zero, one, negatives, multi-digit and fractional values; every key contains
			// "Number", which is what Amount parameters pick from.
			TestDataList.Add(new KeyValuePair<string, object>("Number1", 0));
			TestDataList.Add(new KeyValuePair<string, object>("Number2", 1));
			TestDataList.Add(new KeyValuePair<string, object>("Number3", -1));
			TestDataList.Add(new KeyValuePair<string, object>("Number4", 12));
			TestDataList.Add(new KeyValuePair<string, object>("Number5", -12));
			TestDataList.Add(new KeyValuePair<string, object>("Number6", 123));
			TestDataList.Add(new KeyValuePair<string, object>("Number7", -123));
			TestDataList.Add(new KeyValuePair<string, object>("Number8", 1.2));
			TestDataList.Add(new KeyValuePair<string, object>("Number9", -1.2));

			// Keys contain "Role" and are what Role parameters pick from.
			TestDataList.Add(new KeyValuePair<string, object>("RoleAdministration", HouseRole.Administration));
			TestDataList.Add(new KeyValuePair<string, object>("RoleMilitary", HouseRole.Military));
		}

		void BuildTestDataControl()
		{
			for (int i = 0; i < TestDataList.Count; i++)
			{
				Border border = new Border();
				border.BorderThickness = new Thickness(1);
				border.BorderBrush = new SolidColorBrush(Colors.Gray);
				TestDataPanel.Children.Add(border);

				StackPanel sp = new StackPanel();
				sp.Orientation = Orientation.Horizontal;
				border.Child = sp;
				Label lTestDataKey = new Label();
				lTestDataKey.Content = TestDataList[i].Key;
				lTestDataKey.Width = 150;
				sp.Children.Add(lTestDataKey);

				Label lTestDataValue = new Label();
				// Lists are shown through ToSeriesSentencePart; scalars are shown through
				// ToString.
				lTestDataValue.Content = TestDataList[i].Value is IEnumerable ? (TestDataList[i].Value as IEnumerable).ToSeriesSentencePart() : TestDataList[i].Value.ToString();
				sp.Children.Add(lTestDataValue);
			}
		}

		string RandomElement(IEnumerable<string> enumerable)
		{
			// Avoids a copy when the input is already a list. Random.Next's upper bound is
			// exclusive, so with 9 Number keys the index falls in 0 to 8.
			IList<string> list = enumerable as IList<string> ?? enumerable.ToList();
			return list.Count == 0 ? null : list[Random.Next(0, list.Count)];
		}
	}
}
