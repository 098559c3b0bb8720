/// <summary>
/// PetsとStaminaManagerが using static で読み込むエディタ用のクラス。呼ばれるメンバーはない。
/// </summary>
public class Editor_StageIndicator
{
}
