/*
 * Clusters one-dimensional values with fuzzy c-means and returns, for each input value, the index
 * of the cluster where its membership is highest. Cluster first seeds the centroids from randomly
 * chosen distinct values. Each iteration then recomputes every membership from the current
 * centroids and moves every centroid to the membership-weighted mean. Distance puts a small floor
 * under each gap so the ratios never divide by zero.
 */
using System;
using System.Linq;

namespace IxriNex
{
    internal class KMeansFuzzyClustering
    {
        private int numClusters;
        private int numIterations;
        private double fuzziness;
        /// <summary>
        /// data is kept as passed in, not copied; centroids holds one slot per cluster.
        /// </summary>
        private double[] data;
        private double[] centroids;

        public KMeansFuzzyClustering(int numClusters, int numIterations, double fuzziness, double[] data)
        {
            this.numClusters = numClusters;
            this.numIterations = numIterations;
            this.fuzziness = fuzziness;
            this.data = data;
            centroids = new double[numClusters];
        }

        /// <summary>
        /// Swaps a random slot from the unshuffled prefix into its last position, a Fisher-Yates
        /// shuffle, so every ordering of the indexes is equally likely.
        /// </summary>
        private void Shuffle(int[] array, Random rand)
        {
            int n = array.Length;
            while (n > 1)
            {
                int k = rand.Next(n);
                int temp = array[k];
                array[k] = array[n - 1];
                array[n - 1] = temp;
                n--;
            }
        }

        public double[] Cluster()
        {
            Random rand = new Random();


            // Starting centroids are distinct data values picked at random, so they lie in the
            // data's range whatever its scale and no two start equal.
            double[] values = data.Distinct().ToArray();
            int[] indexes = Enumerable.Range(0, values.Length).ToArray();
            Shuffle(indexes, rand);
            // numClusters must not exceed the number of distinct values, or indexes[i] runs past
            // the array.
            for (int i = 0; i < numClusters; i++)
            {
                centroids[i] = values[indexes[i]];
            }

            double[,] memberships = new double[numClusters, data.Length];

            for (int iter = 0; iter < numIterations; iter++)
            {
                for (int i = 0; i < numClusters; i++)
                {
                    for (int j = 0; j < data.Length; j++)
                    {
                        double d = Distance(data[j], centroids[i]);
                        double denominator = 0;
                        for (int k = 0; k < numClusters; k++)
                        {
                            // With fuzziness 2 and centroids 1 and 3, the point 0 gets
                            // 1/(1+(1/3)^2)=0.9 for the first and 1/(3^2+1)=0.1 for the second.
                            denominator += Math.Pow(d / Distance(data[j], centroids[k]), 2 / (fuzziness - 1));
                        }
                        // Fuzzy c-means membership: one over the sum of the distance ratios to every
                        // centroid raised to 2/(fuzziness-1), so a point's memberships add up to 1;
                        // fuzziness must not be 1 or the exponent divides by zero.
                        memberships[i, j] = 1 / denominator;
                    }
                }

                for (int i = 0; i < numClusters; i++)
                {
                    double numerator = 0;
                    double denominator = 0;
                    for (int j = 0; j < data.Length; j++)
                    {
                        // Raising memberships to the fuzziness power makes weakly held points pull
                        // less on a centroid than strongly held ones.
                        numerator += Math.Pow(memberships[i, j], fuzziness) * data[j];
                        denominator += Math.Pow(memberships[i, j], fuzziness);
                    }
                    centroids[i] = numerator / denominator;
                }
            }

            double[] labels = new double[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                // If numIterations is 0, every membership stays 0, no entry beats this starting
                // value and every label is 0.
                double maxMembership = 0;
                int label = 0;
                for (int j = 0; j < numClusters; j++)
                {
                    if (memberships[j, i] > maxMembership)
                    {
                        maxMembership = memberships[j, i];
                        label = j;
                    }
                }
                // Labels are centroid positions set by the random seeding, so label 0 need not be
                // the cluster with the smallest values.
                labels[i] = label;
            }

            return labels;
        }

        private double Distance(double x, double y)
        {
            double d = Math.Abs(x - y);
            // A point equal to a centroid yields a tiny but nonzero gap, giving that centroid a
            // membership close to 1 instead of a division by zero.
            if (d < 1e-10) { d += 1e-10; }
            return d;
        }

    }
}
