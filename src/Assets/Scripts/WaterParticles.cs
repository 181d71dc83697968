/*
 * Simulates expanding circular water waves as particles and turns them into heights. A click
 * raycasts into the scene and spawns a ring of particles that share one perturbation. Each physics
 * step moves the particles, kills those far past the side planes, reflects those crossing the
 * front and back planes, and splits particles whose spacing has grown too wide. The particles are
 * then put back into a spatial hash, and every heightfield point is sampled through OffsetAt. Each
 * particle sits in two lists, the global one and its perturbation's, so a removal must touch both.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaterParticles : MonoBehaviour {
	/// <summary>
	/// One wave front: its radius and velocity are used by every particle it owns.
	/// </summary>
	private class Perturbation {
		public float radius;
		public float velocity;
		public LinkedList<Particle> particles;
	}

	/// <summary>
	/// The position is always rebuilt as origin + direction * velocity * (time since creationTime),
	/// so a bounce rewrites origin rather than position.
	/// </summary>
	private class Particle {
		public bool dead;
		public Vector3 origin;
		public Vector3 position;
		public float amplitude;
		public Vector3 direction;
		public float angle;
		public float dispersionAngle;
		public float creationTime;
		/// <summary>
		/// The time at which the arc gap to a neighbour, velocity * elapsed * dispersionAngle,
		/// reaches half the radius.
		/// </summary>
		public float splitTime;
		public Perturbation perturbation;
	}

	public int initialParticles;
	public float gridSize;
	public int numBuckets;

	private int globalId;
	private LinkedList<Particle> particles;
	private LinkedList<Perturbation> perturbations;
	private Heightfield heightfield;
	private SpatialHash<Particle> hashTable;
	private Plane[] domainBouncePlanes;
	private Plane[] domainDeathPlanes;

	void Awake () {
		particles = new LinkedList<Particle>();
		perturbations = new LinkedList<Perturbation>();
		hashTable = new SpatialHash<Particle>(numBuckets, gridSize);
		heightfield = GetComponent<Heightfield>();

		// These planes lie at z = 0 and z = height, with their normals pointing into the domain,
		// so GetSide is true inside.
		domainBouncePlanes = new Plane[]{
			new Plane(Vector3.forward, 0f),
			new Plane(Vector3.back, Vector3.forward * heightfield.height)
		};
		// These planes lie at x = 0 and x = width, with their normals pointing inward.
		domainDeathPlanes = new Plane[]{
			new Plane(Vector3.right, 0f),
			new Plane(Vector3.left, Vector3.right * heightfield.width)
		};
	}

	// GUI
	void OnGUI () {
		GUILayout.BeginArea(new Rect(10, 10, 150, 70));
		GUILayout.BeginVertical("box");
		GUILayout.Label("# wave particles: " + particles.Count);
		GUILayout.Label("# waves: " + perturbations.Count);
		GUILayout.EndVertical();
		GUILayout.EndArea();
	}

	void OnDrawGizmos () {
		if (particles != null) {
			Gizmos.color = Color.blue;
			foreach (Particle particle in particles) {
				Gizmos.DrawWireSphere(particle.position, particle.perturbation.radius/4f);
			}
		}
	}
	
	// MonoBehaviour API
	void Update () {
		if (Input.GetButtonDown("Fire1")) {
			RaycastHit hit;
			if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit)) {
				Vector3 origin = new Vector3(hit.point.x, 0f, hit.point.z);
				PerturbationAtPoint(origin, 5f, 2f, 4f);
			}
		}
	}

	void FixedUpdate () {
		// Order matters: the hash must hold the new positions before the heightfield samples it.
		UpdateParticles();
		UpdateHashtable();
		UpdateHeightfield();
	}

	public void PerturbationAtPoint (Vector3 origin, float amplitude, float radius, float velocity) {
		const float tau = 2f * Mathf.PI;
		float dispersionAngle = tau / initialParticles;

		Perturbation perturbation = new Perturbation();
		perturbation.velocity = velocity;
		perturbation.radius = radius;
		perturbation.particles = new LinkedList<Particle>();
		float currentTime = Time.time;

		for (int i = 0; i < initialParticles; i++) {
			float angle = i * dispersionAngle;
			Vector3 direction = new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle));
			Particle particle = new Particle();
			particle.dead = false;
			particle.origin = origin;
			// The kernel cos + 1 peaks at 2, so halving gives a crest equal to amplitude.
			particle.amplitude = amplitude * 0.5f;
			particle.perturbation = perturbation;
			particle.position = origin;
			particle.direction = direction;
			particle.angle = angle;
			particle.dispersionAngle = dispersionAngle;
			particle.creationTime = currentTime;
			// For example, radius 2, velocity 4 and 16 particles give an angle of about 0.393, so
			// the split comes about 0.64 s after creation.
			particle.splitTime = particle.creationTime + (perturbation.radius / (2f * particle.dispersionAngle * perturbation.velocity));

			perturbation.particles.AddLast(particle);
			particles.AddLast(particle);
		}
		perturbations.AddLast(perturbation);
	}

	public Vector3 OffsetAt (Vector3 point) {
		Vector3 sum = Vector3.zero;
		hashTable.Query(point, 2f, delegate (Particle particle) {
			Perturbation perturbation = particle.perturbation;
			float sqrDist = (point - particle.position).sqrMagnitude;
			if (sqrDist < perturbation.radius * perturbation.radius) {
				float dist = Mathf.Sqrt(sqrDist);
				// This adds 2 * amplitude at the centre and falls smoothly to zero at dist =
				// radius.
				sum.y += particle.amplitude * (Mathf.Cos(Mathf.PI * dist / perturbation.radius) + 1f);
			}
		});
		return sum;
	}

	private void UpdateParticles () {
		float currentTime = Time.time;
		LinkedListNode<Perturbation> perturbationsCurrent = perturbations.First;
		while (perturbationsCurrent != null) {
			Perturbation perturbation = perturbationsCurrent.Value;
			LinkedListNode<Particle> particlesCurrent = perturbation.particles.First;
			while (particlesCurrent != null) {
				Particle particle = particlesCurrent.Value;
				// A particle dies only once it is more than one radius past a side plane, so its
				// bump has fully left the domain.
				foreach (Plane plane in domainDeathPlanes) {
					if (Dead(particle, plane)) {
						particle.dead = true;
						break;
					}
				}

				if (!particle.dead) {
					foreach (Plane plane in domainBouncePlanes) {
						Bounce(particle, plane, currentTime);
					}
					if (currentTime > particle.splitTime) {
						// Split it lengthwise.
						particle.dispersionAngle /= 3f;
						particle.amplitude /= 3f;
						particle.splitTime = particle.creationTime + (perturbation.radius / (2f * particle.dispersionAngle * perturbation.velocity));
						// Children go to the end of the list being walked, so they are moved later
						// in this same pass, and their copied splitTime stops them splitting at
						// once.
						Split(particle, -1f);
						Split(particle, 1f);
					}
					particle.position = particle.origin + particle.direction * (perturbation.velocity * (currentTime - particle.creationTime));
					
					particlesCurrent = particlesCurrent.Next;
				} else {
					// The loop steps to the next node before the removal, which unlinks the
					// current one.
					particlesCurrent = particlesCurrent.Next;
					particles.Remove(particle);
					perturbation.particles.Remove(particle);
				}
			}
			// Remove a stale perturbation (with 0 particles)
			if (perturbation.particles.Count == 0) {
				perturbationsCurrent = perturbationsCurrent.Next;
				perturbations.Remove(perturbation);
			} else {
				perturbationsCurrent = perturbationsCurrent.Next;
			}
		}
	}

	private void Split (Particle particle, float side) {
		float newAngle = particle.angle + particle.dispersionAngle * side;
		Vector3 newDirection = new Vector3(Mathf.Cos(newAngle), 0f, Mathf.Sin(newAngle));
		Particle child = new Particle();
		child.dead = particle.dead;
		child.perturbation = particle.perturbation;
		child.amplitude = particle.amplitude;
		child.angle = newAngle;
		child.dispersionAngle = particle.dispersionAngle;
		child.creationTime = particle.creationTime;
		child.splitTime = particle.splitTime;
		child.direction = newDirection;
		child.origin = particle.origin;
		child.position = child.origin + newDirection * (particle.perturbation.velocity * (Time.time - child.creationTime));

		particles.AddLast(child);
		particle.perturbation.particles.AddLast(child);
	}
	
	private void Bounce (Particle particle, Plane plane, float currentTime) {
		float distance;
		if (!plane.GetSide(particle.position) && plane.Raycast(new Ray(particle.origin, particle.direction), out distance)) {
			Perturbation perturbation = particle.perturbation;
			Vector3 intersection = particle.origin + particle.direction * distance;
			particle.direction = Vector3.Reflect(particle.direction, plane.normal).normalized;
			particle.angle = Mathf.Atan2(particle.direction.z, particle.direction.x);
			// The origin is mirrored through the hit point, so the same elapsed time puts the
			// particle at its reflected place.
			particle.origin = intersection - particle.direction * distance;
			particle.position = particle.origin + particle.direction * (perturbation.velocity * (currentTime - particle.creationTime));
		}
	}

	private bool Dead (Particle particle, Plane plane) {
		return plane.GetDistanceToPoint(particle.position) < -particle.perturbation.radius;
	}

	private void UpdateHashtable () {
		// Every position changes each step, so the hash is rebuilt from scratch.
		hashTable.Clear();
		foreach (Particle particle in particles) {
			hashTable.Add(particle.position, particle);
		}
	}

	private void UpdateHeightfield () {
		heightfield.ForEach(OffsetAt);
	}
}
