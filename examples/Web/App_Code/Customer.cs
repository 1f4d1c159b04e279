namespace Example
{
	/// <summary>
	/// Field.aspx がクライアント側に登録するクラス
	/// </summary>
	public class Customer
	{
		public string name = "";
		public int age = 20;
	}
}
