/*
 * Simulates one instanced tree through its life: chop wobble, fall, wait and sink, hidden pause,
 * then regrowth. It is a plain class driven by its owner calling Update each frame, and it keeps a
 * simulated position, rotation and scale. Those values are pushed into the PrefabInstancer unless
 * the view is hidden; while hidden, they are copied to a real Transform instead. Flags move it
 * through the phases: Chop leads to Fall, which sets m_updateFalling, then m_updateHide, then
 * m_hiden, and StartGrow then sets m_updateGrowing. Path tags and the Forest's fallen and update
 * lists are kept in step as it moves.
 */
using Pathfinding;
using System;
using UnityEngine;

public class Tree2
{
    public int treeID = -1;
    public int treeType = -1;

    Easings.Functions m_funcIn = Easings.Functions.QuarticEaseOut;
    Easings.Functions m_funcOut;
    Easings.Functions m_fallenFunc = Easings.Functions.BounceEaseOut;
    float m_targetAngle = 5;
    Easings.Functions m_growFunc = Easings.Functions.QuarticEaseIn;

    int m_hp = 1;
    int m_maxHp = 100;

    Vector3 m_axis = Vector3.right;
    /// <summary>
    /// Stores the last chop direction; only m_axis drives the animation.
    /// </summary>
    Vector3 m_direction = Vector3.right;

    /// <summary>
    /// A chop sways out and back over two m_chopTime units, with time advancing at 5x speed.
    /// </summary>
    float m_chopTime = 1f;
    float m_currentChopTime;
    float m_fallenTime;
    float m_timeToFallenHide = 2;
    /// <summary>
    /// Seconds spent in the hide phase, covering the lying wait and then the sinking.
    /// </summary>
    float m_currentTimeToFallenHide;
    float m_timeToHide = 2;

    float m_hideTime = 5;
    bool isIn = true;

    /// <summary>
    /// Total regrowth length in daytime seconds; the last m_maxSmallGrowTime of it is the final
    /// growth spurt.
    /// </summary>
    float m_maxGrowTime = 300;
    float m_maxSmallGrowTime = 1;
    /// <summary>
    /// Fraction of the full scale reached in the early growth stage, and also the fraction of
    /// m_maxGrowTime that stage lasts.
    /// </summary>
    float SMALL_TREE_PRC_SIZE = 0.3f;

    Forest m_forest;
    bool m_updateChopping;
    bool m_updateFalling;
    bool m_updateHide;
    bool m_updateGrowing;
    bool m_hiden;
    bool m_removed;

    float m_growCurrentTime;

    TagChangerNoMono m_tagChanger = new TagChangerNoMono();

    Vector3 m_spawnPosition;
    Vector3 m_fallenPosition;
    Vector3 m_spawnScale;
    Quaternion m_spawnRotation;

    PrefabInstancer m_prefabInstancer;

    Vector3 m_simulatedScale = Vector3.one;
    Vector3 m_simulatedPosition = Vector3.zero;
    Quaternion m_simulatedRotation = Quaternion.Euler(Vector3.zero);

    bool m_viewHiden;
    Transform m_transformToUpdate;

    bool m_smallGrown;
    bool m_isFree = true;

    WithGraphNodeNoMono m_withGraphNode = new WithGraphNodeNoMono();

    public bool Create(int id, int type, PrefabInstancer instancer, Forest forest)
    {
        m_forest = forest;
        treeID = id;
        treeType = type;
        m_prefabInstancer = instancer;

        m_spawnPosition = m_prefabInstancer.GetInstancePosition(treeID);
        // A NaN position from the instancer means this id has no usable instance, so creation
        // fails.
        if (float.IsNaN(m_spawnPosition.x)) return false;
        // The hidden spot is 20 units below spawn, out of sight under the terrain.
        m_fallenPosition = m_spawnPosition + new Vector3(0, -20, 0);
        m_spawnScale = m_prefabInstancer.GetInstanceScale(treeID);
        m_spawnRotation = m_prefabInstancer.GetInstanceRotation(treeID);

        m_simulatedScale = m_spawnScale;
        m_simulatedPosition = m_spawnPosition;
        m_simulatedRotation = m_spawnRotation;

        m_tagChanger.radius = 2;
        m_tagChanger.position = m_spawnPosition;
        // The tag changer rewrites path nodes within radius 2 of the tree to tag 4; ChangeTag
        // applies it and RestoreTag undoes it.
        m_tagChanger.newTag = 4;
        m_tagChanger.useGridDistance = false;

        m_hp = m_maxHp;

        m_withGraphNode.position = spawnPosition;
        m_withGraphNode.updateTerrainNode = false;

        return true;
    }

    /// <summary>
    /// The fixed order lets a phase that ends on this frame hand off to the next one within the
    /// same frame, e.g. fall to hide.
    /// </summary>
    public void Update()
    {
        UpdateChopping();
        UpdateFall();
        UpdateHide();
        UpdateHiden();
        UpdateGrow();

        // Only set while the view is hidden (HideView), and then the real Transform mirrors the
        // simulated state each frame.
        if(m_transformToUpdate != null)
        {
            m_transformToUpdate.position = m_simulatedPosition;
            m_transformToUpdate.localScale = m_simulatedScale;
            m_transformToUpdate.rotation = m_simulatedRotation;
        }
    }

    public void StartGrow()
    {
        // Guards against restarting growth; it also clears m_hiden, so UpdateHiden stops calling
        // it.
        if (m_updateGrowing) return;
        m_updateGrowing = true;
        m_hiden = false;
        m_simulatedPosition = m_spawnPosition;
        m_simulatedRotation = m_spawnRotation;
        m_simulatedScale = new Vector3(0.1f, 0.1f, 0.1f);

        if (!m_viewHiden)
        {
            m_prefabInstancer.UpdatePosition(treeID, m_simulatedPosition);
            m_prefabInstancer.UpdateRotation(treeID, m_simulatedRotation);
            m_prefabInstancer.UpdateScale(treeID, m_simulatedScale, m_spawnRotation);
        }
    }

    void UpdateGrow(bool forceSmallPrc = false)
    {
        // Growth advances only in daytime.
        if (!SunAndMoon.instance.isDay || !m_updateGrowing) return;
        m_growCurrentTime += Time.deltaTime;

        // With defaults 300 and 1: smallPrc is t/300, valSmallFunc is t/1, and valFunc is t - 299
        // clamped at 1, which is negative until t = 299.
        float smallPrc = Mathf.Min(m_growCurrentTime / m_maxGrowTime, 1);
        float valSmallFunc = Mathf.Max(0, m_growCurrentTime / m_maxSmallGrowTime);

        float valFunc = 0;
        float remainingTime = m_maxGrowTime - m_maxSmallGrowTime;
        valFunc = Mathf.Min((m_growCurrentTime - remainingTime) / (m_maxGrowTime - remainingTime), 1);

        float funcPrc = valFunc;

        Vector3 newScale = Vector3.Lerp(Vector3.zero, m_spawnScale, funcPrc);

        bool needUpdatedTree = false;

        // Early stage: while t < 90 s (0.3 × 300), the scale eases toward 30% of the spawn scale.
        // Between 90 s and 299 s neither branch runs, so the scale holds.
        if(smallPrc < SMALL_TREE_PRC_SIZE || forceSmallPrc)
        {
            funcPrc = Easings.Interpolate(valSmallFunc, Easings.Functions.QuarticEaseIn);
            newScale = Vector3.Lerp(Vector3.zero, m_spawnScale * SMALL_TREE_PRC_SIZE, funcPrc);

            needUpdatedTree = true;
            m_smallGrown = true;
        }
        else if(valFunc > 0)
        {
            funcPrc = Easings.Interpolate(valFunc, Easings.Functions.QuarticEaseIn);
            // Final second: eases from 30% (if the early stage ran) or zero up to the spawn scale.
            newScale = Vector3.Lerp(m_smallGrown ? m_spawnScale * SMALL_TREE_PRC_SIZE : Vector3.zero, m_spawnScale, funcPrc);
            needUpdatedTree = true;
        }

        // At t ≥ 300 the tree is whole again: free, off the forest's update list, path tag
        // reapplied and hp refilled.
        if(valFunc >= 1)
        {
            m_updateGrowing = false;
            m_updateHide = false;
            m_smallGrown = false;
            m_isFree = true;
            m_forest.RemoveTreeFromFallenAndUpdated(this);
            m_tagChanger.ChangeTag();
            m_hp = m_maxHp;
        }

        if (needUpdatedTree)
        {
            m_simulatedScale = newScale;
            if (!m_viewHiden)
            {
                m_prefabInstancer.UpdateScale(treeID, m_simulatedScale, m_spawnRotation);
            }
        }
    }

    public void MaxGrowTime()
    {
        // Places the grow clock 0 to 1 s short of the final spurt, so full growth follows within
        // about two daytime seconds.
        m_growCurrentTime = m_maxGrowTime - m_maxSmallGrowTime - UnityEngine.Random.value;
    }

    void UpdateChopping()
    {
        // Fallen trees ignore chop animation.
        if(!fallen)
        {
            if (m_updateChopping)
            {
                m_currentChopTime += Time.deltaTime * 5;
                if (m_currentChopTime >= m_chopTime)
                {
                    m_currentChopTime = 0;
                    // isIn starts true, so the first flip starts the swing back, and the second
                    // flip ends the chop.
                    isIn = !isIn;
                    if (isIn)
                    {
                        m_updateChopping = false;
                        return;
                    }
                }

                Vector3 newAngle = Vector2.zero;

                float prc = m_currentChopTime / m_chopTime;

                if (isIn)
                {
                    float inVal = Easings.Interpolate(prc, m_funcIn);
                    newAngle = Vector3.Lerp(Vector3.zero, m_axis * m_targetAngle, inVal);

                }
                else
                {
                    float outVal = Easings.Interpolate(prc, m_funcOut);
                    newAngle = Vector3.Lerp(m_axis * m_targetAngle, Vector3.zero, outVal);
                }

                // Maps the tilt vector onto X/Z Euler angles and applies it before the spawn
                // rotation, so the tilt is in world space.
                m_simulatedRotation = Quaternion.Euler(newAngle.z, 0, -newAngle.x) * m_spawnRotation;

                if (Game.instance.DEBUG_USE_TREE_ROTATION)
                {
                    m_simulatedRotation = Quaternion.Euler(Game.instance.DEBUG_TREE_ROTATION);
                }

                if (!m_viewHiden)
                {
                    m_prefabInstancer.UpdateRotation(treeID, m_simulatedRotation);
                }
            }
        }
    }

    void UpdateFall()
    {
        if (m_updateFalling)
        {
            m_fallenTime += Time.deltaTime;
            // The bounce easing takes raw seconds, so the fall lasts 1 s.
            float outVal = Easings.Interpolate(m_fallenTime, m_fallenFunc);
            Vector3 newAngle = Vector3.Lerp(Vector3.zero, m_axis * 90, outVal);
            m_simulatedRotation = Quaternion.Euler(newAngle.z, 0, -newAngle.x) * m_spawnRotation;
            if (!m_viewHiden)
            {
                m_prefabInstancer.UpdateRotation(treeID, m_simulatedRotation);
            }

            if (m_fallenTime >= 1)
            {
                m_fallenTime = 0;
                m_updateFalling = false;
                m_updateHide = true;
            }
        }
    }

    void UpdateHide()
    {
        if (m_updateHide)
        {
            m_currentTimeToFallenHide += Time.deltaTime;
            // Lies for m_timeToFallenHide (2 s), then sinks to m_fallenPosition over m_timeToHide
            // (2 s); the phase ends after 4 s in total.
            if (m_currentTimeToFallenHide > m_timeToFallenHide)
            {
                m_simulatedPosition = Vector3.Lerp(m_spawnPosition, m_fallenPosition, (m_currentTimeToFallenHide - m_timeToFallenHide) / m_timeToHide);
                if (!m_viewHiden)
                {
                    m_prefabInstancer.UpdatePosition(treeID, m_simulatedPosition);
                }
            }

            if (m_currentTimeToFallenHide - m_timeToFallenHide > m_timeToHide)
            {
                m_currentTimeToFallenHide = 0;
                m_updateHide = false;
                m_hiden = true;
                // Restarts the hidden-pause clock read by UpdateHiden.
                m_hideTime = 0;

                // A removed tree leaves the update list here and never regrows, because
                // m_updateGrowing is never set.
                if (removed)
                {
                    m_forest.RemoveTreeFromFallenAndUpdated(this);
                }
            }
        }
    }

    public void HideOnLoad(float growTime)
    {
        m_hiden = true;
        m_isFree = false;
        m_growCurrentTime = growTime;
        // The tree is marked taken and the forest is told it fell, restoring the timer from the
        // save.
        m_forest.TreeFallen(this);
        Hide();
    }

    void UpdateHiden()
    {
        if (!SunAndMoon.instance.isDay || !m_hiden) return;
        m_hideTime += Time.deltaTime;

        // Regrowth starts after more than 1 s of daytime spent hidden.
        if (m_hideTime > 1)
        {
            StartGrow();
        }
    }

    public void Chop(Vector3 direction, bool instaChop = false)
    {
        // Removed trees cannot be chopped.
        if (m_removed) return;
        m_direction = direction;
        // An insta-chop tilts about the direction turned 90° about up, rather than the direction
        // itself.
        m_axis = instaChop ? Quaternion.AngleAxis(90, Vector3.up) * direction.normalized : direction.normalized;
        m_updateChopping = true;
        // With m_maxHp 100, the tenth ordinary chop fells the tree.
        m_hp -= 10;

        if(instaChop)
        {
            m_hp = 0;
        }

        if (m_hp <= 0)
        {           
            Fall();
        }
    }

    public void ChangeNodesUnderATree(bool flag)
    {
        // The flag argument is ignored; this always applies the tag.
        m_tagChanger.ChangeTag();
    }

    void Fall()
    {
        // The guard keeps extra chops on a falling tree from re-registering it or replaying the
        // sound.
        if (!m_updateFalling)
        {
            m_updateFalling = true;
            m_updateChopping = false;
            m_forest.AddTreeToUpdate(this);
            // Growth time restarts from zero for the coming regrowth.
            m_growCurrentTime = 0;
            m_forest.TreeFallen(this);
            // Clears the tag set by ChangeTag while the tree stood.
            m_tagChanger.RestoreTag();

            AudioEventsManager.instance.PlaySFXInWorld(position, AudioEventsManager.instance.fallenTreeSFX);
        }
    }

    public void HideView(Transform t)
    {
        m_viewHiden = true;
        m_transformToUpdate = t;
        Hide();
    }

    public void ShowView()
    {
        m_viewHiden = false;
        m_transformToUpdate = null;
        // Pushes the whole simulated state in one call, since instancer updates were skipped while
        // the view was hidden.
        m_prefabInstancer.UpdateTRS(treeID, m_simulatedPosition, m_simulatedRotation, m_simulatedScale);
    }


    public void Hide()
    {
        m_prefabInstancer.UpdatePosition(treeID, m_fallenPosition);
    }

    public void Show()
    {
        m_prefabInstancer.UpdatePosition(treeID, m_spawnPosition);
    }



    public void SetHP(int val)
    {
        m_hp = val;
    }

    public bool fallen { get { return m_updateFalling || m_updateHide || m_hiden; } }

    public void UpdateYPosition()
    {
        // Snaps the spawn height to the terrain; m_fallenPosition is not recomputed.
        m_spawnPosition = new Vector3(m_spawnPosition.x, TerrainEditor.instance.terrain.SampleHeight(m_spawnPosition), m_spawnPosition.z);
        Show();
    }

    public void Load(TreeSave save)
    {
        SetHP(save.hp);
        // A removed tree is hidden and nothing else is restored.
        if (save.removed)
        {
            Hide();
            m_removed = true;
            return;
        }

        if (save.falen || save.updateGrowing)
        {
            HideOnLoad(save.growCurrentTime);
            m_forest.AddTreeToUpdate(this);
            if (save.updateGrowing)
            {
                StartGrow();
                // Forcing the early branch sets the scale from the saved grow time at once,
                // instead of waiting for it to grow back into view.
                UpdateGrow(true);
            }
        }
    }

    #region getters, setters, other

    public bool isFree { get { return m_isFree; } set { m_isFree = value; } }
    public bool removed { get { return m_removed; } set { m_removed = value; } }

    public Vector3 position { get { return m_spawnPosition; } }
    public Vector3 spawnScale { get { return m_spawnScale; } }
    public Vector3 spawnPosition { get { return m_spawnPosition; } }
    public Quaternion spawnRotation { get { return m_spawnRotation; } }

    public float growCurrentTime { get { return m_growCurrentTime; } }

    /// <summary>
    /// Only a standing, unremoved tree not claimed by anyone can be cut.
    /// </summary>
    public bool canBeCut { get { return !m_removed && !fallen && m_isFree; } }
    public GraphNode unitsGraphNode { get { return m_withGraphNode.unitsGraphNode; } }

    public TreeSave save
    {
        get
        {
            TreeSave save = new TreeSave();
            save.position.V = position;
            // Only the Y rotation and X scale are stored, so rotation is treated as a yaw and
            // scale as uniform.
            save.spawnRotation = m_spawnRotation.eulerAngles.y;
            save.spawnScale = spawnScale.x;
            save.scale = m_simulatedScale.x;
            save.type = treeType;
            save.hp = m_hp;
            save.falen = fallen;
            save.removed = removed;
            save.updateGrowing = m_updateGrowing;
            // growCurrentTime stays 0 in the save unless the tree is growing.
            if (m_updateGrowing) save.growCurrentTime = m_growCurrentTime;
            return save;
        }
    }
    #endregion


}

[Serializable]
public class TreeSave
{
    public Vector3Ser position;
    public float spawnRotation;
    public float spawnScale;
    public float scale;
    public int type;
    /// <summary>
    /// This default hp applies only to a freshly built TreeSave; the save getter always overwrites
    /// it.
    /// </summary>
    public int hp = 450;
    public bool falen;
    public float growCurrentTime;
    public bool removed;
    public bool updateGrowing;
}
