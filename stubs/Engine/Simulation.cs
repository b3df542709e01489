// A stand-in for the game's engine, written from the Creator's calls: the galaxy's factions,
// houses, characters and systems, the domains that the Dynamic Text Tester asks, and the player's
// view.
using System;
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Simulation;

namespace Telmetra.StarDynasties.Engine.Simulation
{
    public enum BiologicalSex
    {
        Male,
        Female
    }

    public enum HouseType
    {
        Archonate,
        Duchy,
        Barony
    }

    public class Galaxy
    {
        public List<Faction> AllFactionList { get; } = new List<Faction>();
        public List<House> HouseList { get; } = new List<House>();
        public List<Character> AllCharacterList { get; } = new List<Character>();
        public List<StarSystem> AllStarSystemList { get; } = new List<StarSystem>();

        /// <summary>
        /// The enabled factions.
        /// </summary>
        public List<Faction> FactionList
        {
            get { return AllFactionList.Where(f => f.IsEnabled).ToList(); }
        }
    }

    public class Faction
    {
        readonly string Name;

        internal Faction(string name, bool isEnabled)
        {
            Name = name;
            IsEnabled = isEnabled;
        }

        public bool IsEnabled { get; }
        internal House LeadingHouse { get; set; }

        public House GetLeadingHouse()
        {
            return LeadingHouse;
        }

        public Character GetCurrentLeader()
        {
            return LeadingHouse.Ruler;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class House
    {
        readonly HouseType HouseType;

        internal House(string familyName, HouseType houseType)
        {
            FamilyName = familyName;
            HouseType = houseType;
        }

        internal string FamilyName { get; }
        internal Character Ruler { get; set; }

        public HouseType GetHouseType()
        {
            return HouseType;
        }

        public override string ToString()
        {
            return "House " + FamilyName;
        }
    }

    public class Character
    {
        readonly Game Game;
        readonly string Name;

        internal Character(Game game, string name, BiologicalSex sex, House house, Character father, Character mother)
        {
            Game = game;
            Name = name;
            Sex = sex;
            House = house;
            Father = father;
            Mother = mother;
            father?.Children.Add(this);
            mother?.Children.Add(this);
        }

        public BiologicalSex Sex { get; }
        public House House { get; }
        public Character Father { get; }
        internal Character Mother { get; }
        internal Character Spouse { get; private set; }
        internal List<Character> Children { get; } = new List<Character>();
        public List<Character> KnownCharacterList { get; } = new List<Character>();

        internal static void Marry(Character husband, Character wife)
        {
            husband.Spouse = wife;
            wife.Spouse = husband;
        }

        public bool IsRuler()
        {
            return House.Ruler == this;
        }

        /// <summary>
        /// Visible to the player: the player, and those the player knows.
        /// </summary>
        public bool IsVisible()
        {
            Character player = Game.PlayerCharacter;
            return player != null && (player == this || player.KnownCharacterList.Contains(this));
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class StarSystem
    {
        readonly string Name;

        internal StarSystem(string name, House owner)
        {
            Name = name;
            Owner = owner;
        }

        internal House Owner { get; }

        public override string ToString()
        {
            return Name;
        }
    }
}

namespace Telmetra.StarDynasties.Engine.Simulation.Core
{
    public class CoreDom
    {
        internal CoreDom(Game game)
        {
            PlayerManagement = new PlayerManagement(game);
        }

        public PlayerManagement PlayerManagement { get; }
    }

    public class PlayerManagement
    {
        readonly Game Game;

        internal PlayerManagement(Game game)
        {
            Game = game;
        }

        /// <summary>
        /// The house's ruler becomes the player character. isLoading is not used by the stand-in.
        /// </summary>
        public void SetPlayerHouse(House house, bool isLoading)
        {
            Game.PlayerCharacter = house.Ruler;
        }
    }

    public class KinshipDom
    {
        public RelationshipVerbalizer Verbalizer { get; } = new RelationshipVerbalizer();

        /// <summary>
        /// Parents, spouse, children and siblings.
        /// </summary>
        public IEnumerable<Character> GetAllCloseKin(Character character)
        {
            var kin = new List<Character> { character.Father, character.Mother, character.Spouse };
            kin.AddRange(character.Children);
            if (character.Father != null)
                kin.AddRange(character.Father.Children.Where(c => c != character));
            return kin.Where(c => c != null);
        }
    }

    public class RelationshipVerbalizer
    {
        /// <summary>
        /// What kin is to of, in lower case: "father", "wife", "son", "sister", ...
        /// </summary>
        public string VerbaliseRelationship(Character of, Character kin)
        {
            bool isFemale = kin.Sex == BiologicalSex.Female;
            if (kin == of.Father)
                return "father";
            if (kin == of.Mother)
                return "mother";
            if (kin == of.Spouse)
                return isFemale ? "wife" : "husband";
            if (of.Children.Contains(kin))
                return isFemale ? "daughter" : "son";
            if (of.Father != null && kin.Father == of.Father)
                return isFemale ? "sister" : "brother";
            throw new ArgumentException(kin + " is not close kin of " + of + ".");
        }
    }
}

namespace Telmetra.StarDynasties.Engine.Simulation.Roles
{
    public enum HouseRole
    {
        Administration,
        Military
    }
}

namespace Telmetra.StarDynasties.Engine.Views
{
    /// <summary>
    /// What the player sees: a house, system or faction is visible when the player knows its
    /// ruler.
    /// </summary>
    public class VisibilityDom
    {
        public bool IsVisible(House house)
        {
            return house.Ruler.IsVisible();
        }

        public bool IsVisible(StarSystem system)
        {
            return IsVisible(system.Owner);
        }

        public bool IsVisible(Faction faction)
        {
            return IsVisible(faction.GetLeadingHouse());
        }
    }
}
