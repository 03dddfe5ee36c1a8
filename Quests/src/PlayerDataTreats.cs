/*
 * Serializable treat pricing: pack sizes with parallel price arrays for each treat, looked up by
 * pack size and treat id.
 */
using System;
using UnityEngine;

[Serializable]
public struct PlayerDataTreats {

    public int[] PackAmounts;

    public int[] CatnipPrices;
    public int[] CookiePrices;
    public int[] CupcakePrices;
    public int[] JellyMicePrices;

    /// <summary>
    /// Linear search that returns the first position whose amount equals pack, or -1.
    /// </summary>
    private int GetPackIndex(int pack) {

        int index = 0;

        foreach (var item in PackAmounts) {

            if (pack == item) {
                return index;
            }

            index++;
        }

        return -1;
    }

    /// <summary>
    /// Unknown packs and unmatched TreatIds cost 0. With PackAmounts {5,10}, pack 10 returns
    /// CookiePrices[1], so each price array needs as many entries as PackAmounts.
    /// </summary>
    public int GetTreatCostWithPack(TreatItem treat, int pack) {

        int index = GetPackIndex(pack);

        if (index < 0) {
            return 0;
        }

        switch (treat.TreatId) {

            // Catnip
            case "Catnip":
            return CatnipPrices[index];

            // Cookie
            case "Cookie":
            return CookiePrices[index];

            // Cupcake
            case "Cupcake":
            return CupcakePrices[index];

            // Jelly Mice
            case "Jelly Mice":
            return JellyMicePrices[index];

            // Default
            default:
            break;
        }

        return 0;
    }
}
