<html>
<head>
<title>fenvozo administration - Logger</title>
<link rel="stylesheet" href="/docs/admin.css">
</head>
<body>
<h1>Logger</h1>
<form method="post" action="/admin">
<input type="hidden" name="form" value="logger">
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
<table class="fields">
<tr><td>Log access</td><td><label><input type="radio" name="log_access" value="y" %log_access_y%> yes</label> <label><input type="radio" name="log_access" value="n" %log_access_n%> no</label></td></tr>
<tr><td>Log events</td><td><label><input type="radio" name="log_events" value="y" %log_events_y%> yes</label> <label><input type="radio" name="log_events" value="n" %log_events_n%> no</label></td></tr>
<tr><td>Log errors</td><td><label><input type="radio" name="log_errors" value="y" %log_errors_y%> yes</label> <label><input type="radio" name="log_errors" value="n" %log_errors_n%> no</label></td></tr>
<tr><td>Logger class</td><td><input type="text" name="class_file" value="%class_file%" size="40"></td></tr>
<tr><td>Parameters (name=value a line)</td><td><textarea name="parameters" rows="4" cols="50">%parameters%</textarea></td></tr>
<tr><td>Ignored exceptions (one a line)</td><td><textarea name="ignore_exceptions" rows="4" cols="50">%ignore_exceptions%</textarea></td></tr>
</table>
<p>
<input type="submit" name="action" value="Save">
<input type="submit" name="action" value="Cancel">
<input type="submit" name="action" value="Help">
</p>
</form>
</body>
</html>
