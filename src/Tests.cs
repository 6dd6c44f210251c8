/*
 * Runs four self-checks in a fixed order when the component starts and logs "passed." or "failed."
 * for each. Do holds each check and returns its result, and Run wraps it with logging.
 */
using System.Collections.Generic;
using UnityEngine;

/* 
 *  Runs self checks of a few utilities when the component starts
 */

public class Tests : MonoBehaviour
{
    void Start() {
        Run(CASE.TypeToName);
        Run(CASE.CardDataListAddAndRemove);
        Run(CASE.HashHelper);
        Run(CASE.RandomNames);
    }

    public enum CASE {
        TypeToName,
        CardDataListAddAndRemove,
        HashHelper,
        RandomNames,
    }

    public static void Run(CASE test) {
        // The output reads like "Test HashHelper passed.".
        Debug.Log(string.Format("Test {0} ", test) + (Do(test) ? "passed." : "failed."));
    }

    private static bool Do(CASE test) {
        switch (test) {
            case CASE.TypeToName:
                if (RSBE.TypeToName(RSBE.TYPE.ROCK) == "ROCK"
                && RSBE.TypeToName(RSBE.TYPE.PAPER) == "PAPER"
                && RSBE.TypeToName(RSBE.TYPE.SCISSORS) == "SCISSOR") { return true; }
                break;

            case CASE.CardDataListAddAndRemove:
                List<CardData> cards = new List<CardData>();
                CardData c3 = new CardData(3, RSBE.TYPE.ROCK, "Test");
                cards.Add(new CardData(1, RSBE.TYPE.ROCK, "Test"));
                cards.Add(new CardData(2, RSBE.TYPE.PAPER, "Test"));
                cards.Add(c3);
                // Remove is given the same instance c3 that was added. The check passes when the
                // three-item list shrinks to 2.
                cards.Remove(c3);
                Debug.Log(cards);
                return cards.Count == 2;

            case CASE.HashHelper:
                // The same input is hashed three times, and the check passes only if all three
                // results are equal, which tests that Hasher.Hash is deterministic.
                string myPassword = "myS3cr3t";
                string h = Hasher.Hash(myPassword);
                string n = Hasher.Hash(myPassword);
                string j = Hasher.Hash(myPassword);
                Debug.Log(h);
                if(h == n && n == j) {
                    Debug.Log("Hash is consistent");
                    return true;
                }
                break;

            case CASE.RandomNames:
                Debug.Log("Random Names:\n");
                // The twenty generated names are only logged for a person to inspect, so this case
                // always passes.
                for (int i = 0; i < 20; i++) {
                    Debug.Log(UTools.generateName());
                }
                return true;


            default:
                Debug.Log("Invalid test case");
                return false;
        }
        // Every case that exits its switch with break ends up here as a failure.
        return false;
    }
}
