namespace EtiVo.Service.Addin {
	/// <summary>
	/// Reports the percentage of work completed.
	/// </summary>
	public delegate void SetPercentCompleteFunc(double d);
}
