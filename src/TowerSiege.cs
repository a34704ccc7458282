/*
 * Siege weapon mounted on a Tower. Show attaches it to the parent tower and turns it toward the
 * tower's cell. Build wires up AI, health, tower events and registration with Game, and Update
 * does nothing until built. Each Think refreshes the enemies list with player agents between the
 * two radii. Attack triggers the shot animation and saves the target's position; the Shot
 * animation event then spawns a projectile whose velocity GetForce computes. Remove and
 * Disassemble detach the weapon from its tower and destroy it.
 */
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

public class TowerSiege : BaseAgent
{

    [Space(10)]
    [SerializeField]
    SiegeType m_type = SiegeType.BALLISTA;

    [Space(10)]
    [SerializeField]
    float m_time = 2f;
    /// <summary>
    /// Horizontal launch speed of every projectile.
    /// </summary>
    [SerializeField]
    float m_speed = 10f;
    
    [Space(10)]
    [SerializeField]
    float m_angularSpeed = 10f;
    [Space(10)]
    [SerializeField]
    float m_minRadius = 2f;
    [SerializeField]
    float m_maxRadius = 7f;
    [SerializeField]
    float m_reloadTime = 2f;
    /// <summary>
    /// Each shot's aim point is shifted by up to this amount on x and z independently, so misses
    /// fall inside a square, not a circle.
    /// </summary>
    [SerializeField]
    float m_randomPosRadius = 1f;

    [Space(10)]
    [SerializeField]
    private GameObject m_stonePref;
    /// <summary>
    /// The projectile shown on the weapon; it is hidden at the shot and shown again by IdleAnim.
    /// </summary>
    [SerializeField]
    protected GameObject m_stone;
    [SerializeField]
    GameObject m_cogwheel;
    [SerializeField]
    SimpleAudioEvent m_shotSFX;

    List<Agent> m_enemies = new List<Agent>();

    Agent m_target;
    /// <summary>
    /// Fallback aim point for a target that dies or leaves range during the shot.
    /// </summary>
    Vector3 m_enemyPosInStartAttack = Vector3.zero;
    bool m_shot = false;

    Tower m_tower;

    /// <summary>
    /// Update and Think stay idle until Build sets this.
    /// </summary>
    public bool m_built = false;

    protected GameObject m_projectile;

    public override void OnEnable(){
        base.OnEnable();

        GetComponent<cakeslice.MaterialSwitcher>().SaveMaterials();
    }

    /// <summary>
    /// m_tower is assigned here, so Build and ShowGhost both need the weapon placed under a Tower.
    /// </summary>
    void Show(){
        m_tower = GetComponentInParent<Tower>();
        m_needAutoRepath = false;

        m_tower.ShowSiegeTowerTop(true);

        // improving building direction
        Vector3 lookAtPos = m_tower.cell.transform.position;
        // The target's height is flattened so the weapon turns only around the vertical axis.
        lookAtPos.y = transform.position.y;
        transform.LookAt(lookAtPos);
    }

    private void TowerOnHided(AliveObject aliveObject){
        Remove();
    }

    /// <summary>
    /// The subclasses assign m_aiBehavior before calling this; Show runs first because the steps
    /// after it use m_tower.
    /// </summary>
    public virtual void Build(){
        Show();
        AddCondition(Conditions.CAN_UPDATE_CLOSEST_ENEMIES);

        m_aiBehavior.Init(this);

        m_tower.HaveTowerSiege(true);

        m_built = true;

        InitHealth(800);


        // An immediate Think fills the enemy list when the weapon is built.
        Think();

        // Remove unsubscribes these; calling Build twice would subscribe them twice.
        m_tower.onHided += TowerOnHided;
        m_tower.onPreLevelChange += TowerOnPreLevelChange;
        m_tower.onPostLevelChange += TowerOnPostLevelChange;

        Game.instance.AddTowerSiege(this);
    }

    /// <summary>
    /// Reattaches to the new level object at the tower's siege position, which undoes
    /// TowerOnPreLevelChange.
    /// </summary>
    private void TowerOnPostLevelChange(BaseBuilding building){
        m_tower.ShowSiegeTowerTop(true);
        transform.SetParent(m_tower.buildingLevel.transform);
        transform.localPosition = m_tower.siegePosition;
    }

    private void TowerOnPreLevelChange(BaseBuilding building){
        transform.SetParent(null);
    }

    /// <summary>
    /// Runs Show without Build, so the ghost turns and shows its range but has no AI, health or
    /// events.
    /// </summary>
    public void ShowGhost(){
        Show();

        GetComponent<cakeslice.MaterialSwitcher>().ChangeMaterialMaterial(MaterialManager.instance.ghost);

        ShowDamageRadius();
    }

    protected override void OnDrawGizmos(){
        base.OnDrawGizmos();
    }

    // Update is called once per frame
    protected override void Update(){
        if(!built){
            return;
        }

        base.Update();
    }

    protected override void Think(){
        UpdateFindEnemy();
        UpdateHungry();

        base.Think();
    }

    /// <summary>
    /// The condition is cleared first, so it holds only in ticks that found a target; without
    /// CAN_UPDATE_CLOSEST_ENEMIES the old list is kept but the condition stays off.
    /// </summary>
    void UpdateFindEnemy(){
        RemoveCondition(Conditions.HAVE_ENEMIES_IN_ATTACK_RADIUS);

        if (HaveCondition(Conditions.CAN_UPDATE_CLOSEST_ENEMIES)){
        
            Vector3 pos = transform.position;

            m_enemies = Game.instance.GetAgentsInRadius2(pos, m_maxRadius, Factions.PLAYER, true, false, true);

            // update dead and gots min radius
            for (int i = 0; i < enemies.Count; i++){
                Agent enemy = enemies[i];

                if (!IsCanAttack(enemy)){
                    enemies.RemoveAt(i);
                    i--;
                }
            }

            if (m_enemies.Count > 0){
                AddCondition(Conditions.HAVE_ENEMIES_IN_ATTACK_RADIUS);
            }
        }
    }
    
    /// <summary>
    /// Needs a target from SetTarget; m_shot stays false until the Shot event of this attack.
    /// </summary>
    public void Attack(){
        m_unityAnimator.SetTrigger("shot");
        m_shot = false;

        // saving enemy position. Bcs enemy may die during shot
        m_enemyPosInStartAttack = m_target.position;
    }

    public void IdleAnim(){

        // set stone after animation - fake undamaged stones...
        m_stone.SetActive(true);
    }

    /// <summary>
    /// Called by the Shot animation event through TowerSiegeAnim or TowerTrebuchetAnim.
    /// </summary>
    public virtual void Shot(){
        m_stone.SetActive(false);

        m_projectile = Instantiate(m_stonePref);
        m_projectile.transform.position = m_stone.transform.position;

        // The Rigidbody may sit on the projectile's root or on a child.
        m_projectile.GetComponentInChildren<Rigidbody>().velocity = GetForce(m_projectile.transform.position);

        m_shot = true;

        m_shotSFX?.Play(m_audioSource);
    }

    /// <summary>
    /// A target that is still in range gives its arrow point and velocity; otherwise the saved
    /// start position with zero velocity is used.
    /// </summary>
    public Vector3 GetForce(Vector3 shotPos){
        // point to aim
        Vector3 point = m_target != null && IsCanAttack(m_target) ? m_target.GetArrowTarget() : m_enemyPosInStartAttack;

        point.x += Random.Range(-m_randomPosRadius, m_randomPosRadius);
        point.z += Random.Range(-m_randomPosRadius, m_randomPosRadius);

        // And speed - also from updated agent
        Vector3 speed = m_target != null && IsCanAttack(m_target) ? m_target.speed : Vector3.zero;

        // GetAimSpot leads the point by the target's speed and writes the flight time into m_time.
        point = HandyFunctions.GetAimSpot(point, speed, shotPos, m_speed, out m_time);

        float dy = point.y - shotPos.y;
        // force is the vector to use in addforce
        Vector3 force = point - shotPos;

        // Same ballistic rule as vy = g·t/2 + dy/t: t = 1.5 and dy = -2 give 7.36 - 1.33 ≈ 6.02.
        float vy = m_time * -Physics.gravity.y / 2f + dy / m_time;
            
        force.y = 0;
        force.Normalize();
        force *= m_speed;

        force.y = vy;

        return force;
    }

    /// <summary>
    /// Only ground distance counts: with radii 2 and 7, a target at (5, 10, 0) from a weapon at the
    /// origin is 5 away and in range.
    /// </summary>
    bool IsCanAttack(Agent target){
        Vector3 point = target.GetArrowTarget();
        point.y = transform.position.y;

        float dis = Vector3.Distance(point, transform.position);

        return dis >= m_minRadius && dis <= m_maxRadius;
    }

    public void SetTarget(Agent target){
        m_target = target;
    }

    public bool TargetDeadOrNull(){
        return m_target == null || m_target.dead;
    }

    /// <summary>
    /// Only the sign of targetAngle matters; the speed is angularSpeed × 2.5 degrees per second, so
    /// 10 gives 25.
    /// </summary>
    public void RotateCogwheel(float targetAngle){
        Vector3 euler = m_cogwheel.transform.eulerAngles;

        // lets go!
        euler.y += Mathf.Sign(targetAngle) * angularSpeed * 2.5f * Time.deltaTime;

        m_cogwheel.transform.eulerAngles = euler;
    }

    protected override void OnSelected(){
        base.OnSelected();

        ShowDamageRadius();
    }

    public void ShowDamageRadius(){
        // ring on ground
        MyCamera.instance.scannerEffect.Show(position, m_maxRadius, m_minRadius);
    }

    protected override void OnDeselected(){
        base.OnDeselected();
        MyCamera.instance.scannerEffect.Hide();
    }

    protected override void Die(){
        base.Die();
    }

    /// <summary>
    /// All three tower handlers are removed before Destroy; Unity defers Destroy to the end of the
    /// frame, and OnDestroy then unregisters the weapon from Game.
    /// </summary>
    public void Remove(){
        m_tower.ShowSiegeTowerTop(false);
        m_tower.HaveTowerSiege(false);

        m_tower.onHided -= TowerOnHided;
        m_tower.onPreLevelChange -= TowerOnPreLevelChange;

        m_tower.onPostLevelChange -= TowerOnPostLevelChange;

        // destoying main obj
        if (gameObject != null){
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Refunds half of the PriceHolder price; Remove has already run, but the object still exists
    /// until the frame ends.
    /// </summary>
    public void Disassemble(){
        Remove();

        PriceData price = GetComponent<PriceHolder>().price;

        ResourceManager.instance.ReturnPrice(price, 0.5f);
    }

    /// <summary>
    /// Fills the given save object with the id, the type and the parent tower's id.
    /// </summary>
    public void ApplySaveData(TowerSiegeSave save){
        save.id = id;
        save.type = type;

        save.towerId = m_tower.id;
    }

    /// <summary>
    /// The saved tower must already be in Map with a Tower component; the weapon attaches to its
    /// current level at the siege position, then builds.
    /// </summary>
    public void Load(TowerSiegeSave save){
        LoadID(save.id);

        Tower tower = Map.instance.GetBuildingWithID(save.towerId).GetComponent<Tower>();

        transform.SetParent(tower.buildingLevel.transform);
        transform.localPosition = tower.siegePosition;

        this.Build();
    }

    protected override void OnDestroy(){
        base.OnDestroy();
        // Paired with AddTowerSiege in Build.
        Game.instance.RemoveTowerSiege(this);
    }

    public List<Agent> enemies{
        get{
            return m_enemies;
        }
    }

    public Agent target{
        get{
            return m_target;
        }
    }

    public bool built{
        set{
            m_built = value;
        }
        get{
            return m_built;
        }
    }

    public float minRadius{
        get{
            return m_minRadius;
        }
    }

    public float angularSpeed{
        get{
            return m_angularSpeed;
        }
    }

    public float reloadTime{
        get{
            return m_reloadTime;
        }
    }

    public bool shot{
        get{
            return m_shot;
        }
    }

    public SiegeType type{
        get{
            return m_type;
        }
    }

    public DamageDataSO damageData{
        get{
            // Read from the projectile prefab's Projectile component.
            return m_stonePref.GetComponent<Projectile>().damageData;
        }
    }
}
