/*
 * Contracts for list items that receive data through OnBind, either untyped or typed as T.
 */
using UnityEngine;

public interface IListItemBinder
{
    void OnBind(object data);
    void Bind();
}


public interface IListItemBinder<T>
{
    void OnBind(T data);
    void Bind();
}
