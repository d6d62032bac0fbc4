using Velreza.Result;

namespace Velreza.Graph;

/// <summary>
/// Opens and creates named <see cref="IGraphSession"/> instances.
/// </summary>
public interface IGraphStore
{
    /// <summary>
    /// Creates a new graph at the specified path.
    /// </summary>
    /// <param name="databaseFilePath">The logical path that identifies the graph.</param>
    /// <param name="initialLabels">Optional labels to register during creation.</param>
    /// <param name="initialEdgeTypes">Optional edge types to register during creation.</param>
    /// <returns>An open graph session for the new graph.</returns>
    Result<IGraphSession> Create(string databaseFilePath, IReadOnlyList<string>? initialLabels = null, IReadOnlyList<string>? initialEdgeTypes = null);

    /// <summary>
    /// Opens an existing graph at the specified path.
    /// </summary>
    Result<IGraphSession> Open(string databaseFilePath);

    /// <summary>
    /// Opens the graph at the specified path if it exists, otherwise creates it.
    /// </summary>
    Result<IGraphSession> OpenOrCreate(string databaseFilePath);
}
