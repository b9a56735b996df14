/*
 * A buff that belongs to one car, the per-car counterpart of GlobalBuffComponent. The car ticks it
 * with its delta time while it is enabled; the base tick counts Survive down and marks the buff
 * Dead at zero or below, and the car then finishes and drops it.
 */
public class BuffComponent
{
    public bool Dead = false;
    public string Name = "Buff";
    public float Survive = 1;
    public bool Enable = true;

    public virtual void m_OnBuffStart()
    {
    }

    public virtual void m_DoBuffEffect(float deltaTime, Car car, params object[] param)
    {
        if (Dead)
        {
            return;
        }
        Survive -= deltaTime;
        if (Survive <= 0)
        {
            Dead = true;
        }
    }

    public virtual void m_OnBuffFinish()
    {
    }

    public virtual void m_OnBuffRemoved()
    {
    }

    public virtual void DisableBuff()
    {
        Enable = false;
    }

    public virtual void EnableBuff()
    {
        Enable = true;
    }

    /// <summary>
    /// typeName is the concrete class's short name, which Car.RecoverCarFromSaveData creates again.
    /// </summary>
    public BuffSaveData GetSaveData()
    {
        BuffSaveData data = new BuffSaveData();
        data.name = Name;
        data.survive = Survive;
        data.enable = Enable;
        data.dead = Dead;
        data.typeName = GetType().Name;
        return data;
    }

    public void RecoverFromSaveData(BuffSaveData data)
    {
        Name = data.name;
        Survive = data.survive;
        Enable = data.enable;
        Dead = data.dead;
    }
}
