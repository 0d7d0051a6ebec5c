<html>
<head>
<title>fenvozo administration - File system: %name%</title>
<link rel="stylesheet" href="/docs/admin.css">
</head>
<body>
<h1>File system: %name%</h1>
<form method="post" action="/admin">
<input type="hidden" name="form" value="filesys">
<div class="toolbar">
<input type="submit" name="action" value="Server">
<input type="submit" name="action" value="Socket">
<input type="submit" name="action" value="Work Group">
<input type="submit" name="action" value="Servlets">
<input type="submit" name="action" value="Servlet Contexts">
<input type="submit" name="action" value="Aliases">
<input type="submit" name="action" value="Mime Types">
<input type="submit" name="action" value="Locales">
<input type="submit" name="action" value="Virtual Hosts">
<input type="submit" name="action" value="Messages">
<input type="submit" name="action" value="Pools">
<input type="submit" name="action" value="Realms">
<input type="submit" name="action" value="Users">
<input type="submit" name="action" value="Computers">
<input type="submit" name="action" value="Groups">
<input type="submit" name="action" value="Rights">
<input type="submit" name="action" value="ACLs">
<input type="submit" name="action" value="Resources">
<input type="submit" name="action" value="Logger">
<input type="submit" name="action" value="Templates">
<input type="submit" name="action" value="Archives">
<input type="submit" name="action" value="Session">
<input type="submit" name="action" value="Filesys">
</div>
<div class="error">%error_message%</div>
<input type="hidden" name="basedir" value="%basedir%">
<p>Directory: %basedir%</p>
%open_item%
<table class="fields">
<tr><th></th><th>Name</th><th>Type</th><th>Size</th><th>Modified</th></tr>
%list%</table>
<p>
<input type="submit" name="action" value="Open">
<input type="submit" name="action" value="Refresh">
<input type="submit" name="action" value="Create">
<input type="submit" name="action" value="Upload">
<input type="submit" name="action" value="Rename">
<input type="submit" name="action" value="Copy">
<input type="submit" name="action" value="Move">
<input type="submit" name="action" value="Delete">
</p>
<p>
<input type="submit" name="action" value="Save">
<input type="submit" name="action" value="Cancel">
<input type="submit" name="action" value="Help">
</p>
</form>
</body>
</html>
