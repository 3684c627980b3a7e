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
    	// Names that other parts of the app use for the same algorithms (the settings offer
    	// Intensiv, Schnell and Reihenfolge; scores are synced for the Bueffeln algorithm only).
    	Bueffeln = BueffelnAlgorithmus,
    	Intensiv = BueffelnAlgorithmus,
    	Zeitbasis = BueffelnAlgorithmus,
    	intervall = BueffelnAlgorithmus,
    	Blank = BueffelnAlgorithmus,
    	V2018 = BueffelnAlgorithmus,
    	DorraviaPerfekt = BueffelnAlgorithmus,
    	Schnell = SchnellesLernen,
    	SchnellesLernenBis100 = SchnellesLernen,
    	SchnellesLernenBis50 = SchnellesLernen,
    	Monk_90_Prozent = SchnellesLernen,
    	Reihenfolge = ReihenfolgeLernen,
    	Auswendiglernen = ReihenfolgeLernen,
    	Monk_EinmalueberAlles = ReihenfolgeLernen,
    	SQ8_Reihe = ReihenfolgeLernen,
    }
}
