/*
 * When Space is pressed, times three containers doing the same work: filling a million ints and
 * then shifting each value left by one. It runs 100 rounds of each and logs the mean milliseconds
 * for a raw array, List<int> and FastList<int>.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public class FastListBenchmark : MonoBehaviour {
    private void Update() {
        if (Input.GetKeyDown(KeyCode.Space)) {
            float tArrayMs = 0, listMs = 0,fastListMs = 0;
            
            for (int i = 0; i < 100; i++) {

                // Reset after each measurement makes the next Start count from zero again.
                Stopwatch stopwatch = new Stopwatch();
            
                stopwatch.Start();
                // The allocation falls inside the timed span for all three containers.
                int[] tArr = new int[1000000];
                for (int a = 0; a < 1000000; a++) {
                    tArr[a] = a;
                }
                for (int a = 0; a < 999999; a++) {
                    tArr[a] = tArr[a + 1];
                }
                stopwatch.Stop();
                // ElapsedMilliseconds is a whole number, so each round adds a truncated value.
                tArrayMs += stopwatch.ElapsedMilliseconds;
                stopwatch.Reset();

                stopwatch.Start();
                List<int> L = new List<int>(1000000);
                for (int a = 0; a < 1000000; a++) {
                    L.Add(a);
                }
                for (int a = 0; a < 999999; a++) {
                    L[a] = L[a + 1];
                }
                stopwatch.Stop();
                listMs += stopwatch.ElapsedMilliseconds;
                stopwatch.Reset();

                stopwatch.Start();
                // The capacity equals the number of elements, so indexer writes stay inside the
                // array and no resize happens.
                FastList<int> FL = new FastList<int>(1000000);
                for (int a = 0; a < 1000000; a++) {
                    FL[a] = a;
                }
                
                // Set by hand because indexer writes never update count.
                FL.count = 1000000;

                for (int a = 0; a < 999999; a++) {
                    FL[a] = FL[a + 1];
                }
                stopwatch.Stop();
                fastListMs += stopwatch.ElapsedMilliseconds;
                stopwatch.Reset();
            }

            // Turns the 100-round totals into per-round means.
            tArrayMs /= 100;
            listMs /= 100;
            fastListMs /= 100;
            
            Debug.Log($"T[] - {tArrayMs}ms, List<T> - {listMs}ms, FastList<T> - {fastListMs}ms");
        }
    }
}
