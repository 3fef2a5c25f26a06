/*
 * Drives a chart-memorization screen. The user loads a chart from disk, then either paints a copy
 * from memory and has it graded against the loaded chart, or answers randomized questions about
 * which legend action each painted cell holds. The four private mode flags change only inside
 * SetState and SetQuestionState, which also raise change notifications for every derived property
 * and refresh command availability. A chart must be selected before paint or question mode starts,
 * Ready needs a UserChart from StartPaintMode, and AnswerQuestion relies on AskNext having set the
 * current cell.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Win32;
using MemoChart.Core;

namespace MemoChart.App.ViewModels;

public partial class MemoryHelperViewModel : ObservableObject
{
    private readonly IChartRepository _chartRepository;
    /// <summary>
    /// Holds the last used folder; UpdateLastUsedFolder changes it and persists it through the
    /// settings store.
    /// </summary>
    private readonly AppSettings _settings;
    private readonly ISettingsStore _settingsStore;

    /// <summary>
    /// A new selection refreshes the name, notes and has-chart bindings and re-checks
    /// StartQuestionMode, which depends on the chart having painted cells.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasChart), nameof(HasNoChart), nameof(SelectedChartName), nameof(SelectedChartNotes))]
    [NotifyCanExecuteChangedFor(nameof(StartQuestionModeCommand))]
    private Chart? _selectedChart;

    // Granular state flags — invariant: never both true
    private bool _isPainting;
    private bool _isRevealed;

    /// <summary>
    /// While true, the reference grid replaces the paint grid or the question prompt; every mode
    /// change resets it to false.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowReferenceGrid), nameof(ShowPaintGrid), nameof(ShowQuestionPrompt))]
    private bool _isPeeking;

    public bool HasChart => SelectedChart is not null;
    public bool HasNoChart => SelectedChart is null;
    public string SelectedChartName => SelectedChart?.Name ?? string.Empty;
    public string SelectedChartNotes => SelectedChart?.Notes ?? string.Empty;

    /// <summary>
    /// In question mode IsIdle and IsNotIdle are both false, so neither grid shows unless the user
    /// is peeking.
    /// </summary>
    public bool IsIdle => !_isPainting && !_isRevealed && !_isQuestioning;
    public bool IsNotIdle => _isPainting || _isRevealed;
    public bool IsPainting => _isPainting;
    public bool IsRevealed => _isRevealed;

    /// <summary>
    /// These split question mode into awaiting an answer and showing feedback; while _isQuestioning
    /// is set, exactly one of them is true.
    /// </summary>
    public bool IsQuestioning => _isQuestioning && !_isAnswered;
    public bool IsAnswered => _isQuestioning && _isAnswered;

    /// <summary>
    /// Example: painting and not peeking gives ShowReferenceGrid false and ShowPaintGrid true;
    /// peeking swaps both.
    /// </summary>
    public bool ShowReferenceGrid => IsIdle || IsPeeking;
    public bool ShowPaintGrid => IsNotIdle && !IsPeeking;
    public bool ShowQuestionPrompt => IsQuestioning && !IsPeeking;

    /// <summary>
    /// Peeking is offered while painting or while a question awaits an answer, but not after a
    /// reveal or after answering.
    /// </summary>
    public bool CanPeek => IsPainting || IsQuestioning;

    [ObservableProperty]
    private Chart? _userChart;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasActiveAction))]
    [NotifyCanExecuteChangedFor(nameof(PaintCellCommand))]
    private LegendActionViewModel? _activeAction;

    /// <summary>
    /// Computed by Ready. Null means nothing has been graded, and an empty set means a perfect
    /// paint.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(DisplayMismatchedCells), nameof(IsPerfectPaint))]
    private IReadOnlySet<(int, int)>? _mismatchedCells;

    /// <summary>
    /// When true, DisplayMismatchedCells becomes null so the user's paint shows without the grading
    /// overlay.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(DisplayMismatchedCells), nameof(ToggleGradedViewLabel))]
    private bool _showPaintedOnly = false;

    /// <summary>
    /// Null until the current question is answered, then true or false.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(LastCorrect), nameof(LastWrong))]
    private bool? _lastAnswerCorrect;

    /// <summary>
    /// Set only after a wrong answer, to show the action that was expected.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasCorrectActionFeedback))]
    private LegendActionViewModel? _correctActionOnWrong;

    public ObservableCollection<LegendActionViewModel> LegendActions { get; } = new();

    /// <summary>
    /// Rebuilt for each paint or question session, so highlighting an active entry never touches
    /// LegendActions.
    /// </summary>
    public ObservableCollection<LegendActionViewModel> PaintLegendActions { get; } = new();

    [ObservableProperty]
    private string _currentHandLabel = string.Empty;

    private bool _isQuestioning;
    private bool _isAnswered;

    /// <summary>
    /// Set by AskNext and read by AnswerQuestion to find the expected action.
    /// </summary>
    private (int Row, int Col) _currentCell;
    private QuestionQueue? _questionQueue;

    public MemoryHelperViewModel(IChartRepository chartRepository, AppSettings settings, ISettingsStore settingsStore)
    {
        _chartRepository = chartRepository;
        _settings = settings;
        _settingsStore = settingsStore;
    }

    [RelayCommand]
    private void SelectChart()
    {
        var dialog = new OpenFileDialog
        {
            Title = "Select Chart",
            Filter = "MemoChart Chart (*.mcchart;*.srchart)|*.mcchart;*.srchart",
            InitialDirectory = EffectiveInitialDirectory(),
        };

        // Cancelling the dialog leaves the current session untouched.
        if (dialog.ShowDialog() != true)
            return;

        // Resets any paint session or grading so nothing carries over to the newly loaded chart.
        SetState(painting: false, revealed: false);
        MismatchedCells = null;
        UserChart = null;
        ActiveAction = null;
        PaintLegendActions.Clear();

        var chart = _chartRepository.Load(dialog.FileName);
        SelectedChart = chart;

        LegendActions.Clear();
        foreach (var action in chart.Legend.Actions)
        {
            // Each entry gets an edit callback that does nothing.
            LegendActions.Add(new LegendActionViewModel(action, onEdit: _ => { }));
        }

        // Runs only after Load returns, so the folder is remembered only for a chart that was
        // loaded.
        UpdateLastUsedFolder(dialog.FileName);
    }

    [RelayCommand]
    private void StartPaintMode()
    {
        if (SelectedChart is null)
            return;

        // The empty chart shares the reference legend, so the action ids painted by the user match
        // the ids FindMismatches compares against.
        var emptyChart = new Chart();
        foreach (var action in SelectedChart.Legend.Actions)
            emptyChart.Legend.Add(action);

        UserChart = emptyChart;

        PaintLegendActions.Clear();
        foreach (var action in SelectedChart.Legend.Actions)
            PaintLegendActions.Add(new LegendActionViewModel(action, onEdit: _ => { }));

        // Preselecting the first action makes PaintCell available at once; with an empty legend no
        // action is active and painting stays disabled.
        if (PaintLegendActions.Count > 0)
            SetActiveAction(PaintLegendActions[0]);

        MismatchedCells = null;
        SetState(painting: true, revealed: false);
    }

    [RelayCommand]
    private void Ready()
    {
        if (SelectedChart is null || UserChart is null)
            return;

        MismatchedCells = PaintComparison.FindMismatches(UserChart, SelectedChart);
        // Grading is shown first after each Ready.
        ShowPaintedOnly = false;
        SetState(painting: false, revealed: true);
    }

    [RelayCommand]
    private void ToggleGradedView()
    {
        ShowPaintedOnly = !ShowPaintedOnly;
    }

    [RelayCommand]
    private void TryAgain()
    {
        // Discards the user's paint and returns to idle, but keeps the selected chart.
        MismatchedCells = null;
        UserChart = null;
        ActiveAction = null;
        PaintLegendActions.Clear();
        SetState(painting: false, revealed: false);
    }

    [RelayCommand]
    private void SetActiveAction(LegendActionViewModel? vm)
    {
        // Clears the previous highlight so only one entry is marked active.
        if (ActiveAction != null)
            ActiveAction.IsActive = false;
        ActiveAction = vm;
        // Precondition: vm is not null.
        vm!.IsActive = true;
    }

    /// <summary>
    /// PaintCell needs both an active action and paint mode, while EraseCell needs only paint mode.
    /// </summary>
    private bool CanPaintCell => HasActiveAction && _isPainting;

    [RelayCommand(CanExecute = nameof(CanPaintCell))]
    private void PaintCell((int Row, int Col) coord)
    {
        if (ActiveAction is null || UserChart is null)
            return;

        // Overwrites whatever the cell held before.
        UserChart.SetCell(coord.Row, coord.Col, ActiveAction.Id);
    }

    private bool CanEraseCell => _isPainting;

    [RelayCommand(CanExecute = nameof(CanEraseCell))]
    private void EraseCell((int Row, int Col) coord)
    {
        // Writing null clears the cell, so it no longer counts as painted.
        UserChart?.SetCell(coord.Row, coord.Col, null);
    }

    /// <summary>
    /// The &amp;&amp; short-circuits, so SelectedChart! runs only once HasChart is true; with no
    /// painted cells there is nothing to ask.
    /// </summary>
    private bool CanStartQuestionMode => HasChart && PaintedCells(SelectedChart!).Count > 0;

    [RelayCommand(CanExecute = nameof(CanStartQuestionMode))]
    private void StartQuestionMode()
    {
        if (SelectedChart is null)
            return;

        var painted = PaintedCells(SelectedChart);
        // A new Random on each start gives a fresh question order.
        _questionQueue = new QuestionQueue(painted, new Random());

        PaintLegendActions.Clear();
        foreach (var action in SelectedChart.Legend.Actions)
            PaintLegendActions.Add(new LegendActionViewModel(action, onEdit: _ => { }));

        AskNext();
        // AskNext sets the hand label before the state switch shows the prompt; SetQuestionState
        // also clears peeking.
        SetQuestionState(answered: false);
    }

    private bool CanAnswerQuestion => IsQuestioning;

    [RelayCommand(CanExecute = nameof(CanAnswerQuestion))]
    private void AnswerQuestion(LegendActionViewModel vm)
    {
        if (SelectedChart is null || _questionQueue is null)
            return;

        // The current cell came from PaintedCells, so GetCell has a value here.
        var correctId = SelectedChart.GetCell(_currentCell.Row, _currentCell.Col)!.Value;
        var correct = vm.Id == correctId;

        if (!correct)
        {
            // Wrong answers are handed back to the queue with RequeueWrong.
            _questionQueue.RequeueWrong(_currentCell);
            // If no paint-legend entry has the correct id, this stays null and no correction is
            // shown.
            CorrectActionOnWrong = PaintLegendActions.FirstOrDefault(a => a.Id == correctId);
        }
        else
        {
            CorrectActionOnWrong = null;
        }

        LastAnswerCorrect = correct;
        // Moving to answered disables AnswerQuestion and enables NextQuestion.
        SetQuestionState(answered: true);
    }

    private bool CanNextQuestion => IsAnswered;

    [RelayCommand(CanExecute = nameof(CanNextQuestion))]
    private void NextQuestion()
    {
        AskNext();
        SetQuestionState(answered: false);
    }

    private bool CanStopQuestionMode => IsQuestioning || IsAnswered;

    [RelayCommand(CanExecute = nameof(CanStopQuestionMode))]
    private void StopQuestionMode()
    {
        // Ends the question session and returns to idle; the selected chart stays loaded.
        _questionQueue = null;
        CurrentHandLabel = string.Empty;
        LastAnswerCorrect = null;
        CorrectActionOnWrong = null;
        PaintLegendActions.Clear();
        SetState(painting: false, revealed: false);
    }

    /// <summary>
    /// The mode flags are plain fields, so every derived property and command check must be raised
    /// by hand. A new derived property has to be added here and in SetQuestionState.
    /// </summary>
    private void SetState(bool painting, bool revealed)
    {
        _isPainting = painting;
        _isRevealed = revealed;
        _isQuestioning = false;
        _isAnswered = false;
        IsPeeking = false;

        OnPropertyChanged(nameof(IsIdle));
        OnPropertyChanged(nameof(IsNotIdle));
        OnPropertyChanged(nameof(IsPainting));
        OnPropertyChanged(nameof(IsRevealed));
        OnPropertyChanged(nameof(IsQuestioning));
        OnPropertyChanged(nameof(IsAnswered));
        OnPropertyChanged(nameof(IsPerfectPaint));
        OnPropertyChanged(nameof(ShowReferenceGrid));
        OnPropertyChanged(nameof(ShowPaintGrid));
        OnPropertyChanged(nameof(ShowQuestionPrompt));
        OnPropertyChanged(nameof(CanPeek));

        PaintCellCommand.NotifyCanExecuteChanged();
        EraseCellCommand.NotifyCanExecuteChanged();
        AnswerQuestionCommand.NotifyCanExecuteChanged();
        NextQuestionCommand.NotifyCanExecuteChanged();
        StopQuestionModeCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// Mirrors SetState for question mode; answered chooses between the awaiting-answer phase and
    /// the feedback phase.
    /// </summary>
    private void SetQuestionState(bool answered)
    {
        _isPainting = false;
        _isRevealed = false;
        _isQuestioning = true;
        _isAnswered = answered;
        IsPeeking = false;

        OnPropertyChanged(nameof(IsIdle));
        OnPropertyChanged(nameof(IsNotIdle));
        OnPropertyChanged(nameof(IsPainting));
        OnPropertyChanged(nameof(IsRevealed));
        OnPropertyChanged(nameof(IsQuestioning));
        OnPropertyChanged(nameof(IsAnswered));
        OnPropertyChanged(nameof(IsPerfectPaint));
        OnPropertyChanged(nameof(ShowReferenceGrid));
        OnPropertyChanged(nameof(ShowPaintGrid));
        OnPropertyChanged(nameof(ShowQuestionPrompt));
        OnPropertyChanged(nameof(CanPeek));

        PaintCellCommand.NotifyCanExecuteChanged();
        EraseCellCommand.NotifyCanExecuteChanged();
        AnswerQuestionCommand.NotifyCanExecuteChanged();
        NextQuestionCommand.NotifyCanExecuteChanged();
        StopQuestionModeCommand.NotifyCanExecuteChanged();
    }

    public bool HasActiveAction => ActiveAction is not null;
    /// <summary>
    /// Example: after Ready finds three mismatches this returns that set; toggling ShowPaintedOnly
    /// makes it null until the toggle is pressed again.
    /// </summary>
    public IReadOnlySet<(int, int)>? DisplayMismatchedCells =>
        ShowPaintedOnly ? null : MismatchedCells;
    public string ToggleGradedViewLabel =>
        ShowPaintedOnly ? "Show Grading" : "Show My Paint";
    /// <summary>
    /// True only after a reveal whose mismatch set exists and is empty.
    /// </summary>
    public bool IsPerfectPaint => IsRevealed && MismatchedCells is { Count: 0 };
    /// <summary>
    /// Before an answer LastAnswerCorrect is null, so LastCorrect and LastWrong are both false.
    /// </summary>
    public bool LastCorrect => LastAnswerCorrect ?? false;
    public bool LastWrong => LastAnswerCorrect == false;
    public bool HasCorrectActionFeedback => CorrectActionOnWrong is not null;

    private void AskNext()
    {
        // The ! assumes StartQuestionMode has already created the queue.
        _currentCell = _questionQueue!.Next();
        CurrentHandLabel = HandMatrix.ToLabel(_currentCell.Row, _currentCell.Col);
        LastAnswerCorrect = null;
        CorrectActionOnWrong = null;
    }

    /// <summary>
    /// Scans a fixed 13 by 13 grid row by row, so the cells come out in row-major order, for
    /// example (0,0), (0,5), (2,1).
    /// </summary>
    private static List<(int, int)> PaintedCells(Chart chart)
    {
        var cells = new List<(int, int)>();
        for (int r = 0; r < 13; r++)
        for (int c = 0; c < 13; c++)
            if (chart.GetCell(r, c).HasValue)
                cells.Add((r, c));
        return cells;
    }

    private void UpdateLastUsedFolder(string filePath)
    {
        var dir = Path.GetDirectoryName(filePath);
        // A null directory skips saving, leaving the stored folder unchanged.
        if (dir is null) return;
        _settings.LastUsedFolder = dir;
        _settingsStore.Save(_settings);
    }

    private string EffectiveInitialDirectory()
    {
        var dir = _settings.LastUsedFolder;
        // Falls back to the Documents folder when no folder is saved or the saved folder no longer
        // exists.
        if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir))
            return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        return dir;
    }
}
