/*
 * Holds a named treat's held amount, plus a tier and the date stamped with it, as serializable
 * data.
 */
using System;

[System.Serializable]
public class Treat {

	public string name;
	public int amount;
	public int tier;
	public JsonDateTime date;
	
	public Treat(string name, int amount = 0) {
		
		this.name = name;
		this.amount = amount;
    }

    public void UpdateAmount(int amount) {
        // Negative amounts are stored as zero, so UpdateAmount(-3) leaves amount at 0.
        if (amount < 0) {
            this.amount = 0;
        }
        else {
            this.amount = amount;
        }
    }

	public void SetTier(int tier, JsonDateTime date) {
		this.tier = tier;
		this.date = date;
	}
}
