using UnityEngine;

public class VehicleStunting : MonoBehaviour {
	public class Combo {
		public int score;
	}

	public float trickMultiplier = 1.0f;
	public int totalScore;
	public Combo currentCombo;

	// The trick detector's output: starts or grows the combo.
	public void AddTrick(int points)
	{
		if (currentCombo == null) currentCombo = new Combo();
		currentCombo.score += (int) (points * trickMultiplier);
	}

	public int GetRealtimeScore()
	{
		return totalScore + (currentCombo == null ? 0 : currentCombo.score);
	}

	// Banks the running combo.
	public void EndCombo()
	{
		int comboScore = GetRealtimeScore() - totalScore;
		totalScore += comboScore;
		currentCombo = null;
		EventManager.SP.SendMessage("ComboEnded", comboScore);
	}

	// Drops the running combo unbanked.
	public void EndSequence()
	{
		currentCombo = null;
	}
}
