// Stand-in for the LibNoise.Unity noise library, written from the game's callers only.
// It gives real coherent noise (seeded gradient noise, fractal sums, ridged multifractal,
// cellular noise) plus the few operator modules the game combines them with.
// All modules are immutable after construction apart from Select.Controller, so
// GetValue may be called from several threads at once.

using System;

namespace LibNoise.Unity
{
    public enum QualityMode
    {
        Low,
        Medium,
        High
    }

    public abstract class ModuleBase
    {
        public abstract double GetValue(double x, double y, double z);

        public double GetValue(UnityEngine.Vector3 coordinate)
        {
            return GetValue(coordinate.x, coordinate.y, coordinate.z);
        }
    }

    internal static class NoiseCore
    {
        // The twelve cube-edge directions used as lattice gradients.
        private static readonly double[] Gradients =
        {
            1, 1, 0, -1, 1, 0, 1, -1, 0, -1, -1, 0,
            1, 0, 1, -1, 0, 1, 1, 0, -1, -1, 0, -1,
            0, 1, 1, 0, -1, 1, 0, 1, -1, 0, -1, -1
        };

        public static double Curve(double t, QualityMode quality)
        {
            return quality == QualityMode.Low ? t
                : quality == QualityMode.Medium ? t * t * (3.0 - 2.0 * t)
                : t * t * t * (t * (t * 6.0 - 15.0) + 10.0);
        }

        public static double Lerp(double a, double b, double t)
        {
            return a + (b - a) * t;
        }

        // 64-bit hash of a lattice point and a seed (SplitMix64-style finaliser).
        public static ulong Hash(long ix, long iy, long iz, int seed)
        {
            ulong h = (ulong)ix * 0x9E3779B97F4A7C15UL;
            h ^= (ulong)iy * 0xC2B2AE3D27D4EB4FUL;
            h ^= (ulong)iz * 0x165667B19E3779F9UL;
            h ^= (ulong)(uint)seed * 0xD6E8FEB86659FD93UL;
            h ^= h >> 30;
            h *= 0xBF58476D1CE4E5B9UL;
            h ^= h >> 27;
            h *= 0x94D049BB133111EBUL;
            h ^= h >> 31;
            return h;
        }

        // Uniform value in [0, 1) taken from 16 bits of a hash, starting at the given bit.
        public static double Unit(ulong hash, int shift)
        {
            return ((hash >> shift) & 0xFFFF) / 65536.0;
        }

        private static double Corner(long ix, long iy, long iz, double dx, double dy, double dz, int seed)
        {
            int g = (int)(((Hash(ix, iy, iz, seed) >> 32) * 12UL) >> 32) * 3;
            return Gradients[g] * dx + Gradients[g + 1] * dy + Gradients[g + 2] * dz;
        }

        // Seeded gradient noise, zero on every lattice point, roughly within -1..1.
        public static double Gradient(double x, double y, double z, int seed, QualityMode quality)
        {
            double fx = Math.Floor(x);
            double fy = Math.Floor(y);
            double fz = Math.Floor(z);
            long ix = (long)fx;
            long iy = (long)fy;
            long iz = (long)fz;
            double dx = x - fx;
            double dy = y - fy;
            double dz = z - fz;
            double u = Curve(dx, quality);
            double v = Curve(dy, quality);
            double w = Curve(dz, quality);

            double x00 = Lerp(Corner(ix, iy, iz, dx, dy, dz, seed), Corner(ix + 1, iy, iz, dx - 1, dy, dz, seed), u);
            double x10 = Lerp(Corner(ix, iy + 1, iz, dx, dy - 1, dz, seed), Corner(ix + 1, iy + 1, iz, dx - 1, dy - 1, dz, seed), u);
            double x01 = Lerp(Corner(ix, iy, iz + 1, dx, dy, dz - 1, seed), Corner(ix + 1, iy, iz + 1, dx - 1, dy, dz - 1, seed), u);
            double x11 = Lerp(Corner(ix, iy + 1, iz + 1, dx, dy - 1, dz - 1, seed), Corner(ix + 1, iy + 1, iz + 1, dx - 1, dy - 1, dz - 1, seed), u);
            return Lerp(Lerp(x00, x10, v), Lerp(x01, x11, v), w);
        }
    }
}

namespace LibNoise.Unity.Generator
{
    public class Perlin : ModuleBase
    {
        protected readonly double frequency;
        protected readonly double lacunarity;
        protected readonly double persistence;
        protected readonly int octaves;
        protected readonly int seed;
        protected readonly QualityMode quality;

        public Perlin(double frequency, double lacunarity, double persistence, int octaves, int seed, QualityMode quality)
        {
            this.frequency = frequency;
            this.lacunarity = lacunarity;
            this.persistence = persistence;
            this.octaves = octaves;
            this.seed = seed;
            this.quality = quality;
        }

        public override double GetValue(double x, double y, double z)
        {
            double sum = 0.0;
            double amplitude = 1.0;
            double f = frequency;
            for (int i = 0; i < octaves; i++)
            {
                sum += amplitude * NoiseCore.Gradient(x * f, y * f, z * f, seed + i, quality);
                f *= lacunarity;
                amplitude *= persistence;
            }
            return sum;
        }
    }

    public class Billow : Perlin
    {
        public Billow(double frequency, double lacunarity, double persistence, int octaves, int seed, QualityMode quality)
            : base(frequency, lacunarity, persistence, octaves, seed, quality)
        {
        }

        public override double GetValue(double x, double y, double z)
        {
            double sum = 0.0;
            double total = 0.0;
            double amplitude = 1.0;
            double f = frequency;
            for (int i = 0; i < octaves; i++)
            {
                double n = NoiseCore.Gradient(x * f, y * f, z * f, seed + i, quality);
                sum += amplitude * (2.0 * Math.Abs(n) - 1.0);
                // Billow in LibNoise adds the folded octaves with their plain amplitudes and then
                // adds 0.5, without dividing by the summed amplitudes. This stub divides by total
                // and then applies the stretch below, so the octave count and persistence do not
                // widen the output range here as they do there.
                total += amplitude;
                f *= lacunarity;
                amplitude *= persistence;
            }
            // sum / total lies in about -1..0.35 (|n| seldom nears 1); stretch and offset that into -1..1.
            return total > 0.0 ? sum / total * 1.5 + 0.45 : 0.0;
        }
    }

    public class RidgedMultifractal : ModuleBase
    {
        private const double Gain = 2.0;
        private readonly double frequency;
        private readonly double lacunarity;
        private readonly int octaves;
        private readonly int seed;
        private readonly QualityMode quality;

        public RidgedMultifractal(double frequency, double lacunarity, int octaves, int seed, QualityMode quality)
        {
            this.frequency = frequency;
            this.lacunarity = lacunarity;
            this.octaves = octaves;
            this.seed = seed;
            this.quality = quality;
        }

        public override double GetValue(double x, double y, double z)
        {
            double sum = 0.0;
            double total = 0.0;
            double weight = 1.0;
            double spectral = 1.0;
            double f = frequency;
            for (int i = 0; i < octaves; i++)
            {
                double n = NoiseCore.Gradient(x * f, y * f, z * f, seed + i, quality);
                double signal = 1.0 - Math.Abs(n);
                signal *= signal * weight;
                weight = Math.Clamp(signal * Gain, 0.0, 1.0);
                sum += signal * spectral;
                // LibNoise's RidgedMultifractal returns the raw weighted sum times 1.25 minus 1.
                // This stub divides by the spectral weights summed in total instead, so the range
                // stays -1..1 for any octave count. With lacunarity 2 the weights run 1, 0.5, 0.25
                // and so on.
                total += spectral;
                f *= lacunarity;
                spectral /= lacunarity;
            }
            // Each signal is within 0..1, so sum / total is too; map that onto -1..1.
            return total > 0.0 ? sum / total * 2.0 - 1.0 : 0.0;
        }
    }

    public class Voronoi : ModuleBase
    {
        private readonly double frequency;
        private readonly double displacement;
        private readonly int seed;
        private readonly bool distance;

        public Voronoi(double frequency, double displacement, int seed, bool distance)
        {
            this.frequency = frequency;
            this.displacement = displacement;
            this.seed = seed;
            this.distance = distance;
        }

        public override double GetValue(double x, double y, double z)
        {
            x *= frequency;
            y *= frequency;
            z *= frequency;
            long cx = (long)Math.Floor(x);
            long cy = (long)Math.Floor(y);
            long cz = (long)Math.Floor(z);
            double best = double.MaxValue;
            ulong bestHash = 0;
            // The search covers only the 3 by 3 by 3 cells around the point's own cell. LibNoise's
            // Voronoi looks two cells out on each axis, a 5 by 5 by 5 block.
            for (long k = cz - 1; k <= cz + 1; k++)
            {
                for (long j = cy - 1; j <= cy + 1; j++)
                {
                    for (long i = cx - 1; i <= cx + 1; i++)
                    {
                        ulong h = NoiseCore.Hash(i, j, k, seed);
                        double dx = i + NoiseCore.Unit(h, 0) - x;
                        double dy = j + NoiseCore.Unit(h, 16) - y;
                        double dz = k + NoiseCore.Unit(h, 32) - z;
                        double d = dx * dx + dy * dy + dz * dz;
                        if (d < best)
                        {
                            best = d;
                            bestHash = h;
                        }
                    }
                }
            }
            double value = displacement * (NoiseCore.Unit(bestHash, 48) * 2.0 - 1.0);
            // LibNoise adds the distance to the nearest seed point times the square root of 3,
            // minus 1. This stub adds the plain distance minus 0.5, so the distance term spans a
            // different range than in the library.
            if (distance)
            {
                // The nearest point is at most about one cell away, so this adds roughly -0.5..0.5.
                value += Math.Sqrt(best) - 0.5;
            }
            return value;
        }
    }
}

namespace LibNoise.Unity.Operator
{
    public class ScaleBias : ModuleBase
    {
        private readonly double scale;
        private readonly double bias;
        private readonly ModuleBase input;

        public ScaleBias(double scale, double bias, ModuleBase input)
        {
            this.scale = scale;
            this.bias = bias;
            this.input = input;
        }

        public override double GetValue(double x, double y, double z)
        {
            return input.GetValue(x, y, z) * scale + bias;
        }
    }

    public class Add : ModuleBase
    {
        protected readonly ModuleBase lhs;
        protected readonly ModuleBase rhs;

        public Add(ModuleBase lhs, ModuleBase rhs)
        {
            this.lhs = lhs;
            this.rhs = rhs;
        }

        public override double GetValue(double x, double y, double z)
        {
            return lhs.GetValue(x, y, z) + rhs.GetValue(x, y, z);
        }
    }

    public class Select : ModuleBase
    {
        private readonly double min;
        private readonly double max;
        private readonly double fallOff;
        private readonly ModuleBase inputA;
        private readonly ModuleBase inputB;

        public Select(double min, double max, double fallOff, ModuleBase inputA, ModuleBase inputB)
        {
            this.min = min;
            this.max = max;
            this.fallOff = Math.Clamp(fallOff, 0.0, Math.Max(0.0, (max - min) / 2.0));
            this.inputA = inputA;
            this.inputB = inputB;
        }

        public ModuleBase Controller { get; set; }

        public override double GetValue(double x, double y, double z)
        {
            double c = Controller.GetValue(x, y, z);
            double t;
            if (fallOff > 0.0)
            {
                // Weight of inputB: ramps up across min, stays 1 inside, ramps down across max.
                double up = (c - (min - fallOff)) / (2.0 * fallOff);
                double down = ((max + fallOff) - c) / (2.0 * fallOff);
                t = NoiseCore.Curve(Math.Clamp(Math.Min(up, down), 0.0, 1.0), QualityMode.Medium);
            }
            else
            {
                t = c >= min && c <= max ? 1.0 : 0.0;
            }
            if (t <= 0.0)
            {
                return inputA.GetValue(x, y, z);
            }
            if (t >= 1.0)
            {
                return inputB.GetValue(x, y, z);
            }
            return NoiseCore.Lerp(inputA.GetValue(x, y, z), inputB.GetValue(x, y, z), t);
        }
    }

    public class Blend : Add
    {
        private readonly ModuleBase controller;

        public Blend(ModuleBase lhs, ModuleBase rhs, ModuleBase controller) : base(lhs, rhs)
        {
            this.controller = controller;
        }

        public override double GetValue(double x, double y, double z)
        {
            double t = (controller.GetValue(x, y, z) + 1.0) / 2.0;
            return NoiseCore.Lerp(lhs.GetValue(x, y, z), rhs.GetValue(x, y, z), t);
        }
    }
}
