/*
 * Gives a rock piece under the spawner its physics and crushing behaviour. On Start it adds itself
 * to the shared shard count, takes its hit height from its scale, and adds a convex collider and a
 * rigidbody confined to the XY plane. During each physics step spent at or below that height
 * without moving down, it builds up damage in inverse proportion to its size. Once the damage
 * reaches the hardness, it splits into two smaller LiveRock shards if the count allows, or it is
 * removed.
 */
using UnityEngine;

public class LiveRock: MonoBehaviour {
    float internalDamage = 0f;
    float B;
    float oldY;
    float myHitCoordinate;
    RockSpawnController RSC;
    GameObject RockSpawner, SplitRockPrefab;
    MeshCollider mc;
    Rigidbody rb;

    void Start() {
        RockSpawner = transform.parent.gameObject;
        RSC = RockSpawner.GetComponent<RockSpawnController>();
        SplitRockPrefab = RSC.SplitRockPrefab;
        RockSpawnController.physicalShards++;
        oldY = transform.position.y;
        UpdateHitPointOnStart();
        mc = gameObject.AddComponent<MeshCollider>();
        mc.convex = true;
        rb = gameObject.AddComponent<Rigidbody>();
        rb.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
        // Mass is five times the scale, so a rock of scale 1 weighs 5.
        rb.mass = 5 * B;
    }

    void UpdateHitPointOnStart() {
        B = transform.localScale.x;
        myHitCoordinate = JCSliderControl.ReturnObjectHitPoint(B);
    }

    public void UpdateHitPointOnChange(float newHitPoint) {
        // Recomputes its height from its own size and the current gap only when the pushed height
        // is above its stored one.
        if (newHitPoint > myHitCoordinate)
            myHitCoordinate = JCSliderControl.ReturnObjectHitPoint(B);
    }

    void FixedUpdate() {
        float newY = transform.position.y;
        if (newY <= myHitCoordinate) {
            // A rock that is not moving down is taken to be held by the jaws.
            if (oldY <= newY) {
                // Each step adds deltaTime * timeRate / B. At 0.02 s, rate 1 and B = 2 that is
                // 0.01 per step, so a hardness of 2 takes 200 steps.
                internalDamage += Time.deltaTime *
                                RockSpawnController.timeRate *
                                (1 / B);
                if (internalDamage >= RockSpawnController.rockHardness)
                    SplitRock();
            }
            else if (newY <= -16)
                KillPhysics();
            oldY = newY;
        }
    }

    void SplitRock() {
        // At the cap nothing happens, and the check repeats on every later step.
        if (RockSpawnController.physicalShards < RockSpawnController.maxShards)
            SpawnSplitRock();
    }

    void SpawnSplitRock() {
        // Pieces smaller than 0.17 are removed instead of split.
        if (B < .17f)
            KillPhysics();
        else {
            // The prefab spawns as a child so its two pieces take this rock's pose, then they move
            // under the spawner and keep their world positions.
            GameObject thisSplitRock = Instantiate(SplitRockPrefab, transform.position, transform.rotation, transform);

            RSC.PlayRockSplitSound(B);
            GameObject shard1 = thisSplitRock.transform.GetChild(0).gameObject;
            GameObject shard2 = thisSplitRock.transform.GetChild(1).gameObject;
            shard1.transform.SetParent(RockSpawner.transform, true);
            shard2.transform.SetParent(RockSpawner.transform, true);
            // Each piece is 1/1.4 of the parent's scale, so scale 1 gives about 0.714.
            Vector3 shardSize = new Vector3(B, B, B) / 1.4f;
            shard1.transform.localScale = shardSize;
            shard2.transform.localScale = shardSize;
            shard1.AddComponent<LiveRock>();
            shard2.AddComponent<LiveRock>();
            Destroy(thisSplitRock);
            KillPhysics();
        }
    }

    void KillPhysics() {
        enabled = false;
        // Keeps the shared count matching the live rocks that passed through Start.
        RockSpawnController.physicalShards--;
        Destroy(gameObject);
    }
}
