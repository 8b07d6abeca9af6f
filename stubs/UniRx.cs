// Stand-in for UniRx: only the members that the scripts call, handed on to System.Reactive, with
// timers on the engine's clock and per-frame polls on its frame loop.
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using UnityEngine;
using UnityEngine.UI;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    // Subscribe gets the current value, then each change.
    public class ReactiveProperty<T> : IObservable<T>
    {
        private readonly BehaviorSubject<T> subject;

        public ReactiveProperty(T value) => subject = new BehaviorSubject<T>(value);

        public T Value
        {
            get => subject.Value;
            set
            {
                if (!EqualityComparer<T>.Default.Equals(subject.Value, value)) subject.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer) => subject.Subscribe(observer);
    }

    public class IntReactiveProperty : ReactiveProperty<int>
    {
        public IntReactiveProperty(int value = 0) : base(value)
        {
        }
    }

    public class BoolReactiveProperty : ReactiveProperty<bool>
    {
        public BoolReactiveProperty(bool value = false) : base(value)
        {
        }
    }

    public class Subject<T> : IObservable<T>, IObserver<T>
    {
        private readonly System.Reactive.Subjects.Subject<T> subject = new System.Reactive.Subjects.Subject<T>();
        public void OnNext(T value) => subject.OnNext(value);
        public void OnError(Exception error) => subject.OnError(error);
        public void OnCompleted() => subject.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => subject.Subscribe(observer);
    }

    public class CompositeDisposable : IDisposable
    {
        private readonly System.Reactive.Disposables.CompositeDisposable disposables = new System.Reactive.Disposables.CompositeDisposable();
        public void Add(IDisposable item) => disposables.Add(item);
        public void Clear() => disposables.Clear();
        public void Dispose() => disposables.Dispose();
    }

    public readonly record struct Pair<T>(T Previous, T Current);

    public static class Observable
    {
        public static IObservable<long> Timer(TimeSpan dueTime) => Rx.Timer(dueTime, Engine.clock);
        public static IObservable<long> Interval(TimeSpan period) => Rx.Interval(period, Engine.clock);
        public static IObservable<T> StartWith<T>(this IObservable<T> source, T value) => Rx.StartWith(source, value);
        public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.TakeWhile(source, predicate);
        public static IObservable<T> Take<T>(this IObservable<T> source, int count) => Rx.Take(source, count);
        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) => Rx.Select(source, selector);
        public static IObservable<T> Skip<T>(this IObservable<T> source, int count) => Rx.Skip(source, count);

        public static IObservable<Pair<T>> Pairwise<T>(this IObservable<T> source) =>
            source.Buffer(2, 1).Where(b => b.Count == 2).Select(b => new Pair<T>(b[0], b[1]));

        // The first value at once, then each change, polled every frame.
        public static IObservable<TP> ObserveEveryValueChanged<T, TP>(this T source, Func<T, TP> property) where T : class =>
            Rx.Create<TP>(observer =>
            {
                var last = property(source);
                observer.OnNext(last);
                Action poll = () =>
                {
                    var v = property(source);
                    if (!EqualityComparer<TP>.Default.Equals(v, last)) observer.OnNext(last = v);
                };
                // The poll runs until unsubscribed and never completes, whereas UniRx's version
                // completes once a Unity object source is destroyed.
                Engine.update += poll;
                return () => Engine.update -= poll;
            });

        public static IObservable<Unit> OnClickAsObservable(this Button button) =>
            Rx.Create<Unit>(observer =>
            {
                Action click = () => observer.OnNext(Unit.Default);
                button.onClick.AddListener(click);
                return () => button.onClick.RemoveListener(click);
            });

        // Disposed when the component's object is destroyed.
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            component.gameObject.disposables.Add(disposable);
            return disposable;
        }

        public static T AddTo<T>(this T disposable, CompositeDisposable container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }
    }
}
