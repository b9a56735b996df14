using UnityEngine;

/// <summary>
/// 背包格子界面配置
/// </summary>
public class CarGridViewInfo : ScriptableObject 
{
	/// <summary>
	/// 每个列的容量 约束值
	/// </summary>
	public int[] ConstraintCountByLevel;

	/// <summary>
	/// 每个格子的大小像素，边长(缩放尺寸)
	/// </summary>
	public float[] CellSizeByLevel;

	/// <summary>
	/// 行 * 列 空隙 像素值
	/// </summary>
	public Vector2[] SpacingByLevel;

	/// <summary>
	/// 正方形的行数值
	/// 为行 * （间隔的小正方格的个数）
	/// 动态刷新的配置数值
	/// </summary>
	public int[] MaxCellNumByLevel;
}
