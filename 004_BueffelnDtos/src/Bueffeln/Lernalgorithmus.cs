namespace Bueffeln
{
	/// <summary>
	/// This starts at 1, so 0 is not a valid algorithm.
	/// </summary>
	public enum Lernalgorithmus
    {
    	/// <summary>
    	/// The buffeln algorithmus
    	/// </summary>
    	BueffelnAlgorithmus = 1,
    	/// <summary>
    	/// The schnelles lernen
    	/// </summary>
    	SchnellesLernen = 2,
    	/// <summary>
    	/// The reihenfolge lernen
    	/// </summary>
    	ReihenfolgeLernen = 3,
    	HistorischStrenger = 4,
    	HistorischModerater = 5,
    	SchnellesLernenBis100 = 6,
    	SchnellesLernenBis50 = 7,
    	Blank = 8,
    	Auswendiglernen = 9,
    	Schnell = 10,
    	Zeitbasis = 11,
    	V2018 = 12,
    	Bueffeln = 13,
    	Monk_90_Prozent = 14,
    	Monk_EinmalueberAlles = 15,
    	intervall = 16,
    	Reihenfolge = 17,
    	Intensiv = 18,
    }
}
