/*
 * Builds an endless-runner track inside two holder objects, Chunk_A and Chunk_B, by pooling part
 * prefabs and laying out chunk layouts on demand. Awake creates the pooled objects for each part
 * type, either at once or one type per frame in the StartUp scene, and resolves chunk names into
 * an index order. Restart binds the two holders and resets the bag state and counters. Each
 * NextChunk call returns the holder's parts to the pool, may switch to another bag, then refills
 * the holder from the underground run, the tutorial or fixed order, or the current bag, and raises
 * onNextChunk. A pooled part's name is set to its part index, so DestroyChunk can find its list
 * again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("EndlessRunner/ErChunkManager")]
public class ErChunkManager : MonoBehaviour
{

    /// <summary>
    /// Raised at the end of every NextChunk with the layout data of the chunk just placed.
    /// </summary>
    public static event NextChunkHandler onNextChunk;
    public delegate void NextChunkHandler(ErChunkData data);

    public static ErChunkManager sInstance;
    public bool useBag = true;
    public int undergroundChunkCount = 10;
    public string[] chunkNamesInOrder;
    public string[] tutorialChunkNamesInOrder;
    public ErBagInfo[] bags;
    public ErChunkData[] chunks;
    public ErChunkData[] airChunks;
    public ErChunkData[] undergroundChunks;
    public ErChunkPartInfo[] parts;

    /// <summary>
    /// Parallel arrays indexed like parts. Objects move from the free list to the used list when
    /// placed and back when DestroyChunk runs. An entry stays null until its part type has been
    /// instantiated.
    /// </summary>
    private List<GameObject>[] mFreeParts;
    private List<GameObject>[] mUsedParts;
    private ErChunkData mCurrentChunk;
    /// <summary>
    /// AddPartInfo is a struct, so each StartCoroutine call boxes its own copy, and reusing this
    /// field for the next chunk leaves an AddParts coroutine that is already running unchanged.
    /// </summary>
    private AddPartInfo mAddPartInfo = new AddPartInfo();
    private Vector3 mTmpPos;
    /// <summary>
    /// Chunk indices to place in sequence. It is left null when useBag is set and the tutorial pref
    /// already exists.
    /// </summary>
    private int[] mIdsInOrder;
    private int mChunkIdx = 0;
    private int mUndergroundChunkCount = 0;
    private int mChunkCount = 0;
    private int mCurrentBag = 0;
    private int mMaxChunks = 0;
    private bool mIsUnderGround = false;
    private SkyboxSaturation mSkySat;
    /// <summary>
    /// 0 means the tutorial is pending or running, 1 means every tutorial chunk was placed this
    /// run, and 2 means the tutorial was seen and saved to prefs.
    /// </summary>
    private int mSawTut = 0;
    private int mTotalBags = 0;
    private ErChunkHolder holderA;
    private ErChunkHolder holderB;

    /// <summary>
    /// The far holder is the one with the larger z. Both getters return null until Restart has
    /// found both holders.
    /// </summary>
    public ErChunkHolder GetFarChunkHolder()
    {
        if (holderA && holderB)
        {
            return holderA.transform.position.z > holderB.transform.position.z
                ? holderA
                : holderB;
        }
        return null;
    }

    public ErChunkHolder GetNearChunkHolder()
    {
        if (holderA && holderB)
        {
            return holderA.transform.position.z < holderB.transform.position.z
                ? holderA
                : holderB;
        }
        return null;
    }

    public int GetCurrentBag()
    {
        return mCurrentBag;
    }

    public int GetTotalBags()
    {
        return mTotalBags;
    }

    void Awake()
    {
        DontDestroyOnLoad(this);
        sInstance = this;

        mFreeParts = new List<GameObject>[parts.Length];
        mUsedParts = new List<GameObject>[parts.Length];

        int i;
        // Ids come from array position, so CreateChunk(id) and chunks[id] refer to the same
        // layout.
        for (i = 0; i < chunks.Length; i++)
        {
            chunks[i].id = i;
        }
        if (!useBag)
        {
            mIdsInOrder = new int[chunkNamesInOrder.Length];
            for (i = 0; i < mIdsInOrder.Length; i++)
            {
                // The first chunk with a matching name wins. A name with no match leaves its entry
                // at 0, the first chunk.
                for (var j = 0; j < chunks.Length; j++)
                {
                    if (chunks[j].name == chunkNamesInOrder[i])
                    {
                        mIdsInOrder[i] = j;
                        break;
                    }
                }
            }
        }
        else
        {
            if (!PlayerPrefs.HasKey("saw_tutorial1"))
            {
                mIdsInOrder = new int[tutorialChunkNamesInOrder.Length];
                for (i = 0; i < mIdsInOrder.Length; i++)
                {
                    for (var j = 0; j < chunks.Length; j++)
                    {
                        if (chunks[j].name == tutorialChunkNamesInOrder[i])
                        {
                            mIdsInOrder[i] = j;
                            break;
                        }
                    }
                }
            }
        }

        // Outside StartUp every pooled object is created and hidden now. In StartUp the work is
        // spread over frames by PreInstanceParts.
        if (Application.loadedLevelName != "StartUp")
        {
            for (i = 0; i < mFreeParts.Length; i++)
            {
                List<GameObject> insList = new List<GameObject>();
                for (int j = 0; j < parts[i].maxUsed; j++)
                {
                    GameObject go = Instantiate(parts[i].prefab) as GameObject;
                    go.transform.parent = transform;
                    // OnInit is sent while the object is still active.
                    go.SendMessage("OnInit", SendMessageOptions.DontRequireReceiver);
                    go.SetActive(false);
                    insList.Add(go);
                }
                mFreeParts[i] = insList;
                mUsedParts[i] = new List<GameObject>();
            }
        }
        else
        {
            StartCoroutine("PreInstanceParts");
        }

        mSawTut = PlayerPrefs.HasKey("saw_tutorial1") ? 2 : 0;
    }

    /// <summary>
    /// Instantiates one part type per frame. Each batch stays active until the end of that frame
    /// and is then deactivated. mFreeParts[i] is null until the loop reaches type i, which AddPart
    /// checks for.
    /// </summary>
    IEnumerator PreInstanceParts()
    {
        for (int i = 0; i < mFreeParts.Length; i++)
        {
            List<GameObject> insList = new List<GameObject>();
            for (int j = 0; j < parts[i].maxUsed; j++)
            {
                GameObject go = Instantiate(parts[i].prefab) as GameObject;
                go.transform.parent = transform;
                go.SendMessage("OnInit", SendMessageOptions.DontRequireReceiver);
                insList.Add(go);
            }
            mFreeParts[i] = insList;
            mUsedParts[i] = new List<GameObject>();
            yield return new WaitForEndOfFrame();
            foreach (GameObject g in insList)
            {
                g.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Hides direct children on the Bump, Crash and Collect layers without returning them to the
    /// pool.
    /// </summary>
    public void ClearChunk(GameObject dettachFrom)
    {
        foreach (Transform t in dettachFrom.transform)
        {
            if (t.gameObject.layer == LayerMask.NameToLayer("Bump") ||
                t.gameObject.layer == LayerMask.NameToLayer("Crash") ||
                t.gameObject.layer == LayerMask.NameToLayer("Collect"))
            {
                t.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Requires scene objects named Chunk_A and Chunk_B. When a start bag is set, debugRunSpeed
    /// becomes the sum of speedIncrement over the bags before it: start index 2 adds the increments
    /// of bags 0 and 1.
    /// </summary>
    public void Restart(ErController player)
    {
        holderA =
            GameObject.Find("Chunk_A").GetComponent<ErChunkHolder>();
        holderB =
            GameObject.Find("Chunk_B").GetComponent<ErChunkHolder>();

        mTotalBags = 0;
        mCurrentBag = 0;
        player.debugRunSpeed = 0;
        if (useBag)
        {
            // The integer Random.Range excludes its maximum, so min 3 and max 6 yields 3, 4 or 5
            // chunks.
            mMaxChunks = Random.Range(bags[mCurrentBag].chunkCountMin, bags[mCurrentBag].chunkCountMax);
            if (User.sStartBagIdx != -1)
            {
                int i = 0;
                mCurrentBag = User.sStartBagIdx;
                foreach (ErBagInfo bagInfo in bags)
                {
                    if (i == mCurrentBag) break;
                    player.debugRunSpeed += bagInfo.bag.speedIncrement;
                    i++;
                }
            }

            // Every ErChunkBag in the scene rebuilds its contents for the new run.
            Object[] arr = FindObjectsOfType(typeof(ErChunkBag));
            foreach (ErChunkBag cb in arr)
            {
                cb.Create();
            }
        }
        mCurrentChunk = null;
        mChunkIdx = 0;
        mChunkCount = 0;
        mIsUnderGround = false;

        // The tutorial was fully placed, but no bag chunk followed it, so the pref was never
        // written and the tutorial plays again.
        if (mSawTut == 1)
        {
            mSawTut = 0;
        }
    }
    public void SetSkyBoxSaturation(SkyboxSaturation sat)
    {
        mSkySat = sat;
    }
    /// <summary>
    /// The holder is emptied first so its parts return to the free lists and can be reused by the
    /// chunk placed next.
    /// </summary>
    public void NextChunk(GameObject attachTo, ErController player, bool isInit = false)
    {
        DestroyChunk(attachTo);
        // Swap bag
        if (useBag && mSawTut > 0 && mChunkCount >= mMaxChunks)
        {
            mChunkCount = 0;
            var bag = bags[mCurrentBag].bag;
            player.IncrementRunSpeed(bag.speedIncrement);
            var nextBag = bags[mCurrentBag].nextBagIndex;
            if (nextBag != -1)
            {
                mCurrentBag = nextBag;
            }
            else
            {
                mCurrentBag++;
                if (mCurrentBag >= bags.Length)
                {
                    mCurrentBag = 0;
                }
            }
            mTotalBags++;
            bag = bags[mCurrentBag].bag;
            // mSkySat must be assigned through SetSkyBoxSaturation before the first bag switch.
            mSkySat.SetSaturation(bag.skyboxSaturation);
            mMaxChunks = Random.Range(bags[mCurrentBag].chunkCountMin, bags[mCurrentBag].chunkCountMax);
        }

        ErChunkData nextChunkData = null;
        var chunkHolder = attachTo.GetComponent<ErChunkHolder>();
        int nextId;
        bool usedSpecial = false;
        // With undergroundChunkCount 10, calls 1 to 9 place random middle pieces, call 10 places
        // the last piece, and later calls fall through to normal chunks. The integer Random.Range
        // picks from 1 to Length-2, which leaves out the entry piece 0 and the last piece.
        if (mIsUnderGround)
        {
            mUndergroundChunkCount++;
            if (mUndergroundChunkCount < undergroundChunkCount)
            {
                usedSpecial = true;
                nextId = Random.Range(1, undergroundChunks.Length - 1);

                CreateUnderGround(nextId, chunkHolder);
                nextChunkData = undergroundChunks[nextId];
            }
            else if (mUndergroundChunkCount == undergroundChunkCount)
            {
                nextId = undergroundChunks.Length - 1;

                // Last piece is tunnel chunk;
                CreateUnderGround(nextId, chunkHolder);
                nextChunkData = undergroundChunks[nextId];
                mIsUnderGround = false;
                usedSpecial = true;
            }
        }
        else
        {
            // Only surface chunks count toward the bag's quota. Each is 240 units long.
            chunkHolder.SetLength(240f);
            mChunkCount++;
        }

        if (!usedSpecial)
        {
            if (useBag)
            {
                // After a debug start-bag pick, the first chunk of the run is always chunks[0],
                // and the tutorial order is skipped.
                if (User.sStartBagIdx != -1 && mChunkIdx == 0)
                {
                    CreateChunk(0, attachTo, player, false, isInit);
                    nextChunkData = chunks[0];
                    mChunkIdx = 1;
                }
                else if (mSawTut == 0)
                {
                    // Walks the tutorial order. When it is used up, mSawTut becomes 1, and the
                    // next chunk is taken from the bag.
                    CreateChunk(mIdsInOrder[mChunkIdx], attachTo, player, false, isInit);
                    nextChunkData = chunks[mIdsInOrder[mChunkIdx]];
                    mChunkIdx++;
                    if (mChunkIdx >= mIdsInOrder.Length)
                    {
                        mSawTut = 1;
                    }
                }
                else
                {
                    if (mSawTut == 1)
                    {
                        mSawTut = 2;
                        PlayerPrefs.SetInt("saw_tutorial1", 1);
                    }
                    // The fallback id is 1 when no chunk has been placed yet. If the bag returns
                    // null, that previous chunk is placed again and a warning is logged.
                    var curId = mCurrentChunk != null ? mCurrentChunk.id : 1;
                    mCurrentChunk = bags[mCurrentBag].bag.GetNext(mCurrentChunk);
                    if (mCurrentChunk == null)
                    {
                        CreateChunk(curId, attachTo, player, false, isInit);
                        mCurrentChunk = chunks[curId];
                        Debug.LogWarning("Chunk bag empty!" + curId);
                    }
                    else
                    {
                        CreateChunk(mCurrentChunk.id, attachTo, player, mCurrentChunk.isMirror, isInit);
                    }
                    nextChunkData = mCurrentChunk;
                }
            }
            else
            {
                CreateChunk(mIdsInOrder[mChunkIdx], attachTo, player, false, isInit);
                nextChunkData = chunks[mIdsInOrder[mChunkIdx]];
                // The fixed order loops: with three ids the sequence is 0, 1, 2, 0, 1 and so on.
                mChunkIdx = (mChunkIdx + 1) % mIdsInOrder.Length;
            }
        }

        if (onNextChunk != null)
        {
            onNextChunk(nextChunkData);
        }
    }

    /// <summary>
    /// CreateUnderGround sets part positions in world space and then parents them. Each holder is
    /// moved to the origin first, so restoring its position carries the entry parts along and they
    /// end up relative to the holder. Both holders get entry piece 0.
    /// </summary>
    public void BeginUnderGround()
    {
        mUndergroundChunkCount = 0;
        var originalPos = holderA.transform.position;
        holderA.transform.position = Vector3.zero;
        CreateUnderGround(0, holderA);
        holderA.transform.position = originalPos;
        originalPos = holderB.transform.position;
        holderB.transform.position = Vector3.zero;
        CreateUnderGround(0, holderB);
        holderB.transform.position = originalPos;
        mIsUnderGround = true;
    }

    public void EndUnderGround()
    {
        mIsUnderGround = false;
    }

    public bool IsUnderGround()
    {
        return mIsUnderGround;
    }

    /// <summary>
    /// The entry and exit pieces are 240 long and middle pieces are 480. Each part's stored pos is
    /// applied as a world position before the part is parented.
    /// </summary>
    void CreateUnderGround(int id, ErChunkHolder attachTo)
    {
        if (id == 0 || id == undergroundChunks.Length - 1)
        {
            attachTo.SetLength(240f);
        }
        else
        {
            attachTo.SetLength(480f);
        }

        GameObject part;
        ErChunkData data = undergroundChunks[id];
        foreach (ErChunkPart currentPart in data.parts)
        {
            var freeList = mFreeParts[currentPart.idx];
            if (freeList.Count <= 0)
            {
                // When the pool for a part type is empty, that part is logged and skipped, and the
                // rest of the layout still goes in.
                Debug.LogError("Not enough parts!!!!" + currentPart.idx);
            }
            else
            {
                part = freeList[0];
                part.name = currentPart.idx.ToString();
                part.transform.position = currentPart.pos;
                part.transform.rotation = currentPart.rot;
                part.transform.parent = attachTo.transform;
                part.SetActive(true);
                part.SendMessage("OnCreate", 0.0f, SendMessageOptions.DontRequireReceiver);
                freeList.Remove(part);
                mUsedParts[currentPart.idx].Add(part);
            }
        }
    }

    /// <summary>
    /// Takes the first free object of the type, names it with the id, and flips x for
    /// gameplay-layer parts in mirrored chunks. With useParentPos, the holder's position is added
    /// to pos. The rigidbody is made kinematic, and time reaches the part through OnCreate. Returns
    /// null when the pool is empty or not built yet.
    /// </summary>
    public GameObject AddPart(int partId, Vector3 pos, Quaternion rot, GameObject attachTo, bool isMirror, float time, bool useParentPos = false)
    {
        GameObject part = null;

        var freeList = mFreeParts[partId];
        if (freeList == null || freeList.Count <= 0)
        {
            Debug.LogWarning("Not enough parts!!!!");
            return null;
        }
        part = freeList[0];
        part.name = partId.ToString();
        mTmpPos = pos;
        if (isMirror)
        {
            if (part.layer == LayerMask.NameToLayer("Crash") ||
                part.layer == LayerMask.NameToLayer("Bump") ||
                part.layer == LayerMask.NameToLayer("Collect"))
            {
                mTmpPos.x = -mTmpPos.x;
            }
        }
        part.SetActive(true);
        part.transform.parent = attachTo.transform;
        if (useParentPos)
        {
            mTmpPos += part.transform.parent.position;
        }
        part.transform.position = mTmpPos;
        part.transform.rotation = rot;
        if (part.rigidbody)
        {
            part.rigidbody.isKinematic = true;
        }
        part.SendMessage("OnCreate", time, SendMessageOptions.DontRequireReceiver);
        freeList.Remove(part);
        mUsedParts[partId].Add(part);

        return part;
    }

    private struct AddPartInfo
    {
        public int id;
        public GameObject attachTo;
        public bool isMirror;
        public float time;
    }

    /// <summary>
    /// With isInit every part is placed at once with a time of 0. Otherwise AddParts places one
    /// part per frame. An air chunk is added when the player is flying.
    /// </summary>
    void CreateChunk(int id, GameObject attachTo, ErController player, bool isMirror, bool isInit)
    {
        mAddPartInfo.id = id;
        mAddPartInfo.attachTo = attachTo;
        mAddPartInfo.isMirror = isMirror;
        mAddPartInfo.time = Time.time;
        if (isInit)
        {
            ErChunkData data = chunks[id];
            foreach (ErChunkPart currentPart in data.parts)
            {
                if (isMirror)
                {
                    // Mirrored layouts draw from the mirror part's pool and skip parts whose
                    // mirrorIdx is -1.
                    if (currentPart.mirrorIdx == -1) continue;
                    AddPart(currentPart.mirrorIdx, currentPart.pos, currentPart.rot, attachTo, isMirror, 0, true);
                }
                else
                {
                    AddPart(currentPart.idx, currentPart.pos, currentPart.rot, attachTo, isMirror, 0, true);
                }
            }
        }
        else
        {
            StartCoroutine("AddParts", mAddPartInfo);
        }
        if (player.GetIsFlying())
        {
            CreateAirChunk(attachTo, player);
        }
    }

    IEnumerator AddParts(AddPartInfo info)
    {
        ErChunkData chunk = chunks[info.id];
        foreach (ErChunkPart erPart in chunk.parts)
        {
            if (info.isMirror)
            {
                if (erPart.mirrorIdx == -1) continue;
                // The time passed on is the seconds between the chunk request and this part's
                // placement.
                AddPart(erPart.mirrorIdx, erPart.pos, erPart.rot, info.attachTo, info.isMirror, Time.time - info.time, true);
            }
            else
            {
                AddPart(erPart.idx, erPart.pos, erPart.rot, info.attachTo, info.isMirror, Time.time - info.time, true);
            }
            // Yielding 0 waits one frame before the next part.
            yield return 0;
        }
    }

    /// <summary>
    /// Fills a holder with a random air layout for the remaining mount time. At speed 20 and
    /// flySpeedMultiplier 1.5 the player covers 30 units/s, so chunkTime is 8 s. With 12 s left, 4
    /// s remain after this chunk, so maxDist is 120 and parts beyond z 120 are skipped. With under
    /// 8 s left nothing is placed, although SetAirChunk has already been sent.
    /// </summary>
    public void CreateAirChunk(GameObject attachTo, ErController player, bool inIsExistingChunk = false)
    {
        attachTo.SendMessage("SetAirChunk", true);

        GameObject part;
        ErChunkData data = airChunks[Random.Range(0, airChunks.Length)];

        float chunkTime = 240f / (player.GetRunSpeed() * player.flySpeedMultiplier);
        float mountTimeLeft = player.GetMountTimeLeft();
        bool useTime = false;

        if (mountTimeLeft < chunkTime) return;
        mountTimeLeft -= chunkTime;

        float maxDist = 0;
        if (mountTimeLeft <= chunkTime)
        {
            useTime = true;
            maxDist = (player.GetRunSpeed() * player.flySpeedMultiplier) * mountTimeLeft;
        }

        foreach (ErChunkPart currentPart in data.parts)
        {
            List<GameObject> freeList = mFreeParts[currentPart.idx];
            if (freeList.Count <= 0)
            {
                Debug.LogError("Not enough parts!!!!");
            }
            else
            {
                part = freeList[0];
                if (part)
                {
                    part.name = currentPart.idx.ToString();
                    part.transform.parent = attachTo.transform;
                    // ErChunkPart is a class, so this assignment changes the stored air layout
                    // entry itself and lifts every part to the ceiling plus 6.
                    currentPart.pos.y = player.ceiling + 6.0f;
                    part.transform.position = currentPart.pos + part.transform.parent.transform.position;
                    part.transform.rotation = currentPart.rot;
                    if (inIsExistingChunk)
                    {
                        // When the chunk is already in view, parts at world z below 110 are left
                        // out.
                        if (part.transform.position.z < 110)
                        {
                            // Skipped parts go back under the manager and stay first in the
                            // free list, unused.
                            part.transform.parent = transform;
                            continue;
                        }
                    }
                    if (useTime)
                    {
                        if (part.transform.position.z > maxDist)
                        {
                            part.transform.parent = transform;
                            continue;
                        }
                    }
                    part.SetActive(true);
                    part.SendMessage("OnCreate", 0.0f, SendMessageOptions.DontRequireReceiver);
                    freeList.Remove(part);
                    mUsedParts[currentPart.idx].Add(part);
                }
            }
        }
    }

    /// <summary>
    /// Children are walked from last to first because reparenting removes each one from this
    /// holder's child list. Only children whose names parse as integers are pool parts, and all
    /// other children stay in place.
    /// </summary>
    public void DestroyChunk(GameObject dettachFrom)
    {
        if (!dettachFrom) return;

        var count = dettachFrom.transform.childCount;
        Transform child;
        int id;
        for (var i = count - 1; i >= 0; i--)
        {
            child = dettachFrom.transform.GetChild(i);
            // This SendMessage calls any method named OnDestroy on the child's scripts, although
            // the object itself is not destroyed.
            child.gameObject.SendMessage("OnDestroy", SendMessageOptions.DontRequireReceiver);

            if (int.TryParse(child.gameObject.name, out id))
            {
                child.gameObject.SetActive(false);
                if (child.rigidbody)
                {
                    // Bodies that were simulating lose their motion and become kinematic before
                    // going back to the pool.
                    if (!child.rigidbody.isKinematic)
                    {
                        child.rigidbody.velocity = Vector3.zero;
                        child.rigidbody.angularVelocity = Vector3.zero;
                        child.rigidbody.isKinematic = true;
                    }
                }
                child.parent = transform;
                mUsedParts[id].Remove(child.gameObject);
                mFreeParts[id].Add(child.gameObject);
            }
        }
    }
}
