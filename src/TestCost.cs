/*
 * On Start it rescales each number in a price string by factor, rounds it to cents and logs the
 * result.
 */
using UnityEngine;

public class TestCost : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
		float factor = 1f;
		string t = "$0.01";
		// For "$0.01" the number match is "0.01": 0.01 * 1 = 0.01, Mathf.Round(1) / 100 gives
		// 0.01, and the log shows "$0.01".
		string recalc = System.Text.RegularExpressions.Regex.Replace(t, @"(\d[\d\s]*[,\.]?\d*)", match =>
		{
			var value = float.Parse(match.Value.Replace(",", ".").Replace(" ", string.Empty), System.Globalization.CultureInfo.InvariantCulture);
			value *= factor;
			value = Mathf.Round(value * 100f) / 100f;
			return (value.ToString());
		});
		Debug.Log(recalc);
	}
	
}
