/*
 * Simulates circular ripples as sets of wave particles moving outward and writes their summed
 * bumps into a Heightfield on the same object. Each perturbation starts initialParticles particles
 * at its origin, spaced evenly in angle. As the ring grows the particles drift apart, so each one
 * splits into three at its splitTime to keep the ring covered. FixedUpdate advances and splits the
 * particles, then recomputes every vertex offset by testing each vertex against every particle;
 * the Heightfield applies the result on its next Update. Particles and waves are dropped once
 * their perturbation's lifetime ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WaterParticlesNoHash : MonoBehaviour {
    public int initialParticles;
    public float lifeTime;

    private List<Particle> particles;
    private List<Perturbation> perturbations;
    private Heightfield heightfield;

    /// <summary>
    /// One wave particle. angle is its heading in radians, dispersionAngle is the angular gap it
    /// covers, and splitTime is when it next divides.
    /// </summary>
    private class Particle {
        public Vector3 position;
        public float amplitude;
        public Vector3 velocity;
        public float angle;
        public float dispersionAngle;
        public float splitTime;
        public Perturbation perturbation;
    }

    /// <summary>
    /// One ripple. radius is the footprint of each particle's bump, and velocity is the speed of
    /// the expanding ring.
    /// </summary>
    private class Perturbation {
        public Vector3 origin;
        public float radius, velocity;
        public float creationTime, deathTime;
        public List<Particle> particles;
    }

    void Awake() {
        particles = new List<Particle>();
        perturbations = new List<Perturbation>();
        heightfield = GetComponent<Heightfield>();
    }

    void OnGUI() {
        GUILayout.BeginArea(new Rect(10, 10, 150, 70));
        GUILayout.BeginVertical("box");
        GUILayout.Label("# wave particles: " + particles.Count);
        GUILayout.Label("# waves: " + perturbations.Count);
        GUILayout.EndVertical();
        GUILayout.EndArea();
    }

    void Update() {
        if (Input.GetButtonDown("Fire1")) {
            // Picks a random point within the heightfield's width by height extent, at y = 0.
            Vector3 point = new Vector3(UnityEngine.Random.value * heightfield.width, 0, UnityEngine.Random.value * heightfield.height);
            PerturbationAtPoint(point,
                                amplitude: 1.5f,
                                radius: 2.0f,
                                velocity: 4.0f);
        }
    }

    void FixedUpdate() {
        UpdateParticles();
        UpdateHeightfield();
    }

    public void PerturbationAtPoint(Vector3 origin, float amplitude, float radius, float velocity) {
        // Distribute particles uniformly throughout the circle's outer radius:
        float deltaAngle = 360.0f * Mathf.Deg2Rad / initialParticles;

        Perturbation perturbation = new Perturbation {
            creationTime = Time.time,
            deathTime = Time.time + lifeTime,
            origin = origin,
            velocity = velocity,
            radius = radius,
            particles = new List<Particle>(),
        };

        for (int i = 0; i < initialParticles; i++) {
            float angle = i * deltaAngle;
            Vector3 direction = new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle));

            // splitTime is the moment the arc between neighbours, deltaAngle * velocity * t,
            // reaches radius / 2. With 36 particles deltaAngle ≈ 0.1745 rad, so radius 2 and
            // velocity 4 give 1 / (0.1745 * 4) ≈ 1.43 s. Amplitude is halved because each bump
            // peaks at twice its amplitude.
            Particle particle = new Particle {
                amplitude = amplitude * 0.5f,
                perturbation = perturbation,
                position = perturbation.origin,
                velocity = direction * velocity,
                angle = angle,
                dispersionAngle = deltaAngle,
                splitTime = perturbation.creationTime + radius / 2 / (deltaAngle * velocity)
            };
            perturbation.particles.Add(particle);
            particles.Add(particle);
        }

        perturbations.Add(perturbation);
    }

    private void UpdateParticles() {
        // Particles are dropped by their perturbation's deathTime before the perturbations
        // themselves are removed, so no live particle refers to a removed wave.
        particles.RemoveAll(particle => Time.time > particle.perturbation.deathTime);
        perturbations.RemoveAll(perturbation => Time.time > perturbation.deathTime);

        // Count is re-read on each pass, so children appended below are also visited and moved in
        // this step. They may split at once if their inherited splitTime has already passed.
        for (int i = 0; i < particles.Count; i++) {
            var particle = particles[i];

            if (Time.time > particle.splitTime) {
                Perturbation perturbation = particle.perturbation;

                // The parent stays as the middle of three particles. Dividing both the angle and
                // the amplitude by 3 keeps the ring's total amplitude. The next split interval
                // then triples: with a gap of 0.0582 rad, radius 2 and velocity 4, it adds about
                // 4.3 s.
                particle.dispersionAngle /= 3;
                particle.amplitude /= 3;
                particle.splitTime += perturbation.radius / 2 / (particle.dispersionAngle * perturbation.velocity);

                float leftAngle = particle.angle - particle.dispersionAngle;
                float rightAngle = particle.angle + particle.dispersionAngle;
                var leftDirection = new Vector3(Mathf.Cos(leftAngle), 0, Mathf.Sin(leftAngle));
                var rightDirection = new Vector3(Mathf.Cos(rightAngle), 0, Mathf.Sin(rightAngle));

                // Each child is placed on the ring where a particle at its angle would be by now,
                // not next to the parent.
                var left = new Particle {
                    perturbation = perturbation,
                    amplitude = particle.amplitude,
                    velocity = leftDirection * perturbation.velocity,
                    position = perturbation.origin + perturbation.velocity * leftDirection * (Time.time - perturbation.creationTime),
                    angle = leftAngle,
                    dispersionAngle = particle.dispersionAngle,
                    splitTime = particle.splitTime
                };
                var right = new Particle {
                    perturbation = perturbation,
                    amplitude = particle.amplitude,
                    velocity = rightDirection * perturbation.velocity,
                    position = perturbation.origin + perturbation.velocity * rightDirection * (Time.time - perturbation.creationTime),
                    angle = rightAngle,
                    dispersionAngle = particle.dispersionAngle,
                    splitTime = particle.splitTime
                };

                particles.Add(left);
                particles.Add(right);
                perturbation.particles.Add(left);
                perturbation.particles.Add(right);
            }

            // Inside FixedUpdate, Time.deltaTime reports the fixed step.
            particle.position += particle.velocity * Time.deltaTime;
        }
    }

    private void UpdateHeightfield() {
        // Each vertex sums contributions from every live particle, so the cost grows with vertices
        // times particles.
        heightfield.ForEach(point => {
            Vector3 offset = Vector3.zero;

            foreach (var particle in particles) {
                Perturbation perturbation = particle.perturbation;
                float sqrm = (point - particle.position).sqrMagnitude;

                if (sqrm < perturbation.radius * perturbation.radius) {
                    float m = Mathf.Sqrt(sqrm);
                    // This is a raised-cosine bump: 2 * amplitude at the particle's centre (m =
                    // 0), falling smoothly to 0 at m = radius. With the halved starting amplitude,
                    // a lone particle peaks at the requested amplitude.
                    offset.y += particle.amplitude * (Mathf.Cos(Mathf.PI * m / perturbation.radius) + 1);
                }
            }

            return offset;
        });
    }
}
