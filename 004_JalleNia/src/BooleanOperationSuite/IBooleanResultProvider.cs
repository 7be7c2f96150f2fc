/*
 * Contract for applying one boolean operation kind to two operand beans, returning success plus an
 * output list.
 */
using System.Collections.Generic;
using ZalreNor.TopologySuite;
using VelbeNex.RevitTopologySuite;

namespace BooleanOperationSuite;

internal interface IBooleanResultProvider
{
	bool TryGetBooleanResult(RevitOperationDataBean modelArray, RevitOperationDataBean checkModelArray, BooleanOperatorKindEnum booleanType, out List<RevitOperationDataBean> booleanResultBeanList);
}
