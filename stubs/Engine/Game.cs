// A stand-in for the game's engine, written from the Creator's calls. The simulation is the
// game's own and is not rebuilt: this plain stand-in builds a small galaxy from a seed, with just
// what the Dynamic Text Tester reads.
using System;
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Creator;
using Telmetra.StarDynasties.Engine.Simulation;
using Telmetra.StarDynasties.Engine.Simulation.Core;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine
{
    public class Game
    {
        static readonly string[] FactionNames = { "Aurelian Dominion", "Free Reach", "Vey Compact" };
        static readonly string[] FamilyNames = { "Aster", "Brand", "Corvan", "Drake", "Ember", "Falcon", "Grey", "Hale", "Iver", "Jarrow" };
        static readonly string[] MaleNames = { "Aldric", "Bastian", "Corin", "Darian", "Edric", "Falk", "Garen", "Hadrian" };
        static readonly string[] FemaleNames = { "Alys", "Brienne", "Cera", "Dalia", "Elin", "Freya", "Gwen", "Helena" };
        static readonly string[] SystemNames = { "Achernar", "Bellatrix", "Capella", "Deneb", "Electra", "Fomalhaut", "Gienah", "Hadar", "Izar", "Kochab", "Lesath", "Mirach" };

        readonly Random Random;

        public Galaxy Galaxy { get; }
        public Domains Domains { get; }
        public Character PlayerCharacter { get; internal set; }
        public ParsingManager ParsingManager { get; } = new ParsingManager();

        /// <summary>
        /// Each faction is led by an archonate with a duchy and a barony as vassals. Each house has
        /// a ruler with parents, a wife, children and siblings, and owns star systems. Unless
        /// enableAllFactions is set, the last faction is not enabled.
        /// </summary>
        public Game(int seed, Difficulty difficulty, Action<string> reportProgress, bool enableAllFactions, ModSetup modSetup)
        {
            reportProgress?.Invoke("Building the galaxy");
            Random = new Random(seed);
            Galaxy = new Galaxy();
            Domains = new Domains(new CoreDom(this), new KinshipDom(), new VisibilityDom());
            var familyNames = FamilyNames.OrderBy(n => Random.Next()).ToList();
            var systemNames = SystemNames.OrderBy(n => Random.Next()).ToList();
            for (int i = 0; i < FactionNames.Length; i++)
            {
                var faction = new Faction(FactionNames[i], enableAllFactions || i < FactionNames.Length - 1);
                Galaxy.AllFactionList.Add(faction);
                foreach (HouseType houseType in Enum.GetValues(typeof(HouseType)))
                {
                    var house = new House(familyNames[Galaxy.HouseList.Count], houseType);
                    Galaxy.HouseList.Add(house);
                    if (houseType == HouseType.Archonate)
                        faction.LeadingHouse = house;
                    AddFamily(house);
                    for (int s = houseType == HouseType.Archonate ? 0 : 1; s < 2; s++)
                        Galaxy.AllStarSystemList.Add(new StarSystem(systemNames[Galaxy.AllStarSystemList.Count], house));
                }
            }
            // A ruler knows every other ruler and his own family.
            foreach (House house in Galaxy.HouseList)
                house.Ruler.KnownCharacterList.AddRange(Galaxy.AllCharacterList.Where(c => c != house.Ruler && (c.IsRuler() || c.House == house)));
        }

        void AddFamily(House house)
        {
            Character father = AddCharacter(house, BiologicalSex.Male, null, null);
            Character mother = AddCharacter(house, BiologicalSex.Female, null, null);
            Character.Marry(father, mother);
            house.Ruler = AddCharacter(house, BiologicalSex.Male, father, mother);
            AddCharacter(house, BiologicalSex.Male, father, mother);
            AddCharacter(house, BiologicalSex.Female, father, mother);
            Character wife = AddCharacter(house, BiologicalSex.Female, null, null);
            Character.Marry(house.Ruler, wife);
            for (int i = Random.Next(2, 5); i > 0; i--)
                AddCharacter(house, i % 2 == 0 ? BiologicalSex.Male : BiologicalSex.Female, house.Ruler, wife);
        }

        Character AddCharacter(House house, BiologicalSex sex, Character father, Character mother)
        {
            string[] names = sex == BiologicalSex.Male ? MaleNames : FemaleNames;
            var character = new Character(this, names[Random.Next(names.Length)] + " " + house.FamilyName, sex, house, father, mother);
            Galaxy.AllCharacterList.Add(character);
            return character;
        }
    }

    public class Domains
    {
        readonly object[] DomainArr;

        internal Domains(params object[] domains)
        {
            DomainArr = domains;
        }

        public T Get<T>()
        {
            return DomainArr.OfType<T>().Single();
        }
    }
}
