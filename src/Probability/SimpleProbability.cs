/*
 * Rolls a chance: the int overload compares an integer roll from 0 to 99 against a 0–100 chance,
 * and the float overload compares a roll from 0 to 1 against a 0–1 chance.
 */
using UnityEngine;

namespace Probability
{
  public static class SimpleProbability
  {
    public static bool CalculateProbability(int chance)
    {
      int roll = Random.Range(0, 100);

      return roll < chance;
    }

    public static bool CalculateProbability(float chance)
    {
      float roll = Random.Range(0f, 1f);

      return roll < chance;
    }
  }
}
