/*
 * Enumerations shared across the core; several calculations depend on their declaration order.
 */
namespace JyotishPro.Core.Domain;

/// <summary>
/// Every value needs a case in Ayanamsa.AyanamsaDegrees, otherwise sidereal conversion throws.
/// </summary>
public enum AyanamsaType { Lahiri, Raman, Kp }
public enum NodeType { MeanNode, True }
public enum HouseSystem { WholeSign, BhavaChalit }
public enum ChartStyle { NorthIndian, SouthIndian }

public enum VargaChart { D1, D2, D3, D7, D9, D10, D12 }

/// <summary>
/// Order matters: AngleMath.SignOf casts the 30° sector index 0 to 11 directly to this enum.
/// </summary>
public enum Rashi
{
    Mesha, Vrishabha, Mithuna, Karka, Simha, Kanya,
    Tula, Vrishchika, Dhanu, Makara, Kumbha, Meena,
}

public enum Graha { Sun, Moon, Mars, Mercury, Jupiter, Venus, Saturn, Rahu, Ketu }

public enum DignityStatus
{
    Exalted, Moolatrikona, OwnSign, GreatFriend, Friend, Neutral, Enemy, GreatEnemy, Debilitated,
}

public enum DashaDisplayDepth { Maha, MahaAntarPratyantar }

public enum DashaLevel { Maha, Antar, Pratyantar }

public enum KutaType { Varna, Vashya, Tara, Yoni, GrahaMaitri, Gana, Bhakoot, Nadi }

public enum SadeSatiPhase { None, Rising, Peak, Setting }
