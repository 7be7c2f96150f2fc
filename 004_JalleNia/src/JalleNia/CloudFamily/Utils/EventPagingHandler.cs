/*
 * Paging callback shape that takes event arguments and returns an integer.
 */
namespace JalleNia.CloudFamily.Utils;

public delegate int EventPagingHandler(EventPagingArg e);
