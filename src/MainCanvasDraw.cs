using CoreJava;

internal partial class MainCanvas
{
	public void setFund()
	{
	}

	public void putDT()
	{
	}

	public void createTimeString(ref J_String a, int year, int month)
	{
		a = new J_String();
	}

	public void toAsterString(ref J_String b, sbyte[] a)
	{
		b = new J_String();
	}

	public void putMap(Graphics g)
	{
	}

	public void putCursor(Graphics g)
	{
	}

	public void putTrainList()
	{
	}

	public void putTrainState()
	{
	}

	public void putStationState()
	{
	}

	public void putBuyTrain()
	{
	}

	public void putDiaData(sbyte[] d, int o)
	{
	}

	public void drawRank()
	{
	}
}
